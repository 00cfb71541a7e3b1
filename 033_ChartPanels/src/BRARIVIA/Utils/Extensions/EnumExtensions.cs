using System;
using BRARIVIA.Localization;

namespace BRARIVIA.Utils.Extensions
{
    internal static class EnumExtensions
    {
        /// <summary>
        /// The value's text in the current language, or its name where none is given.
        /// </summary>
        public static string ConvertToString(Enum value) =>
            Strings.ResourceManager.GetString(value.ToString()) ?? value.ToString();
    }
}
