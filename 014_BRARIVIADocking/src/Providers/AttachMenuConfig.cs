/*
 * Pairs a view model type with a title getter called when the title is needed, plus a constant key
 * string.
 */
using System;

namespace BRARIVIA.Docking.Providers
{
    /// <summary>
    /// Конфигурация Меню Присоединения
    /// </summary>
    public class AttachMenuConfig
    {
        public const string Key = "UseInAttachMenu";

        public Type ViewModelType { get; set; }
        public Func<string> TitleGetter { get; set; }
    }
}
