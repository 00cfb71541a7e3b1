/*
 * Pairs an integer id with a name; the constructor rejects a null name and accepts any id.
 */
using System;

namespace WatchDog.Common.TelegramBotPlugins
{
    public class Category
    {
        public int Id { get; set; } 
        public string Name { get; set; }

        public Category(int id,string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));

            Id = id;
            Name = name;
        }
    }
}
