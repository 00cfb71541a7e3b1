/*
 * Attribute for one enum field that carries a display string, set through the constructor and kept
 * in a settable property.
 */
using System;

namespace SyveFen
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumDisplayNameAttribute : Attribute
    {
        private string displayName;

        public EnumDisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
            }
        }
    }
}
