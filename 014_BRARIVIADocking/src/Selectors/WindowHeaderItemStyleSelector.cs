/*
 * Picks the style for window header menu items. A UICommand whose Id text equals the always-on-top
 * constant gets TopmostItemStyle, and other UICommands get DefaultItemStyle. Non-commands, and
 * commands whose style property is unset, fall back to the base StyleSelector.
 */
using System.Windows;
using System.Windows.Controls;

using DevExpress.Mvvm;

using BRARIVIA.Constants.Docking.DXPopupMenu;


namespace BRARIVIA.Docking.Selectors
{
    /// <summary>
    /// Класс для определения текущего состояния окна
    /// </summary>
    public class WindowHeaderItemStyleSelector : StyleSelector
    {
        private Style _defaultItemStyle;
        private Style _topmostItemStyle;



        /// <summary>
        /// Получить или установить стиль отжатого состояния
        /// </summary>
        public Style DefaultItemStyle
        {
            get => _defaultItemStyle; set => _defaultItemStyle = value;
        }



        /// <summary>
        /// Получить или установить стиль нажатого состояния
        /// </summary>
        public Style TopmostItemStyle
        {
            get => _topmostItemStyle; set => _topmostItemStyle = value;
        }



        /// <inheritdoc />
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is UICommand command)
            {
                // The Id is compared by its ToString text, so any Id object whose string equals
                // the constant selects the topmost style. A null Id yields null and does not call
                // ToString.
                if (command.Id?.ToString() == WindowHeaderItemIds.IdAlwaysOnTop)
                {
                    return this.TopmostItemStyle ?? base.SelectStyle(item, container);
                }

                return this.DefaultItemStyle ?? base.SelectStyle(item, container);
            }

            return base.SelectStyle(item, container);
        }
    }
}
