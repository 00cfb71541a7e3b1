using System.Windows;
using System.Windows.Controls;


namespace BRARIVIA.Docking.Selectors
{
    /// <summary>
    /// Селектор шаблонов для определения, что что объект имеет значение Null
    /// </summary>
    public class NullTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// A null item gets NullTemplate and any other item gets ItemTemplate, so either one can be
        /// left unset independently.
        /// </summary>
        private DataTemplate _itemTemplate;
        private DataTemplate _nullTemplate;


        /// <summary>
        /// Получить или установить шаблон элемента
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get => _itemTemplate; set => _itemTemplate = value;
        }


        /// <summary>
        /// Получить или установить пустой шаблон
        /// </summary>
        public DataTemplate NullTemplate
        {
            get => _nullTemplate; set => _nullTemplate = value;
        }


        /// <summary>
        /// Получить шаблон для элемента
        /// </summary>
        /// <param name="item">Элемент</param>
        /// <param name="container">Зависимый объект</param>
        /// <returns>Шаблон данных</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item returns NullTemplate as it is, even when NullTemplate is unset. It does
            // not fall back to the base selector.
            if (item == null)
            {
                return NullTemplate;
            }

            // A non-null item falls back to the base selector only when ItemTemplate is unset.
            return ItemTemplate ?? base.SelectTemplate(item, container);
        }
    }
}
