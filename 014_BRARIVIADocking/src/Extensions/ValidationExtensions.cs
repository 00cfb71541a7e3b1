/*
 * Checks a proposed template name against the existing names and returns a ValidationResult whose
 * message explains the first rule that fails.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Utils.Common;
using BRARIVIA.Localization;

namespace BRARIVIA.Docking.Extensions
{
    /// <summary>
    /// Методы расширения при проверке
    /// </summary>
    public static class ValidationExtensions
    {
        /// <summary>
        /// Matches when any one of the forbidden characters appears anywhere in the name; the "]"
        /// is escaped by hand so it does not close the character class early.
        /// </summary>
        private static readonly Regex nameValidationRegex = new Regex("[" + Regex.Escape(@"*,?[]!\/").Replace("]", @"\]") + "]",
                                                                     RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);

        /// <summary>
        /// Проверить имя шаблона
        /// </summary>
        /// <param name="names">Существующие имена шаблонов</param>
        /// <param name="name">Новое имя</param>
        /// <param name="oldName">Старое имя</param>
        /// <returns>Результат проверки</returns>
        public static ValidationResult ValidateTemplateName(this IEnumerable<string> names, string name, string oldName)
        {
            if (name.IsNullOrWhiteSpace()) return new ValidationResult(false, Strings.NameNotEmptyError);
            // Rules run in order and stop at the first failure, so a 130-character name containing
            // "*" reports only the length error.
            if (name.Length > 128) return new ValidationResult(false, string.Format(Strings.NameLengthError, 128));
            if(nameValidationRegex.IsMatch(name)) return new ValidationResult(false, string.Format(Strings.NameCharsError, @"*,?[]!\/"));
            // Skipping oldName lets a template keep its current name when it is renamed.
            if(names.Any(s => s != oldName && s.CompareInvariant(name))) return new ValidationResult(false, Strings.NameUniqueError);

            return new ValidationResult(true, null);
        }
    }
}
