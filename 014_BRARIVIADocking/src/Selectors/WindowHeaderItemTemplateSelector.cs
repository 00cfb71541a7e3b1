using System.Windows;
using System.Windows.Controls;

using DevExpress.Mvvm;

using BRARIVIA.Constants.Docking.DXPopupMenu;


namespace BRARIVIA.Docking.Selectors
{
    /// <summary>
    /// Селектор шаблонов для определения, что элемент закреплён поверх всех окон или нет
    /// </summary>
    public class WindowHeaderItemTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _defaultButtonTemplate;
        private DataTemplate _topmostButtonTemplate;


        /// <summary>
        /// Получить или установить шаблон для кнопки если она не находится в режиме topmost
        /// </summary>
        public DataTemplate DefaultButtonTemplate
        {
            get => _defaultButtonTemplate; set => _defaultButtonTemplate = value;
        }


        /// <summary>
        /// Получить или установить шаблон для кнопки если она находится в режиме topmost
        /// </summary>
        public DataTemplate TopmostButtonTemplate
        {
            get => _topmostButtonTemplate; set => _topmostButtonTemplate = value;
        }



        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Matches the style selector: the always-on-top command gets TopmostButtonTemplate and
            // the other commands get DefaultButtonTemplate. Each falls back to the base selector
            // when it is unset.
            if (item is UICommand command)
            {
                // A null Id never matches, so such a command gets the default template.
                if (command.Id?.ToString() == WindowHeaderItemIds.IdAlwaysOnTop)
                {
                    return this.TopmostButtonTemplate ?? base.SelectTemplate(item, container);
                }

                return this.DefaultButtonTemplate ?? base.SelectTemplate(item, container);
            }

            // Items that are not UICommand, including null, always use the base selector.
            return base.SelectTemplate(item, container);
        }
    }
}
