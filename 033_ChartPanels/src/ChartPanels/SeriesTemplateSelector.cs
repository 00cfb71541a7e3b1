/*
 * Chooses a property-grid row template from the data series type that an attribute declares on the
 * row value's type, with a fallback to a default template.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.PropertyGrid;
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;

namespace ChartPanels
{
    /// <summary>
    /// Items placed as XAML content inside the selector go into the Templates dictionary.
    /// </summary>
    [ContentProperty("Templates")]
    public sealed class SeriesTemplateSelector : DataTemplateSelector
    {
        #region Properties

        private DataTemplate _baseDataTemplate;
        
        public DataTemplate DefaultTemplate
        {
            get => _baseDataTemplate;
            set => _baseDataTemplate = value;
        }

        private Dictionary<DataSeriesTypes, DataTemplate> _Templates;
        public Dictionary<DataSeriesTypes, DataTemplate> Templates
        {
            get => _Templates;
            set => _Templates = value;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Starts with an empty map, so XAML content has a dictionary to add to.
        /// </summary>
        public SeriesTemplateSelector() => Templates = new Dictionary<DataSeriesTypes, DataTemplate>();

        #endregion

        #region Overrides

        /// <summary>
        /// Attributes inherited from base types count; a row whose series type has no entry, or an
        /// item that is not a row, gets DefaultTemplate, or the base selection when DefaultTemplate
        /// is null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is RowData rowData)
            {
                if (rowData.ValueType.GetCustomAttribute<DataSeriesEditorAttribute>(true) is { } editorAttribute &&
                    Templates.TryGetValue(editorAttribute.DataSeriesType, out var dataTemplate))
                    return dataTemplate;
            }

            // default value
            return DefaultTemplate ?? base.SelectTemplate(item, container);
        }

        #endregion
    }
}
