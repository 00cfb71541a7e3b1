/*
 * Picks the data template for panel items by runtime type: a SinglePanelViewModel gets
 * SinglePanelTemplate, and any other item gets PanelTemplate.
 */
using System.Windows;
using System.Windows.Controls;

using BRARIVIA.Docking.ViewModels.Panels;


namespace BRARIVIA.Docking.Selectors
{
    public class PanelTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _singlePanelTemplate;
        private DataTemplate _panelTemplate;


        public DataTemplate SinglePanelTemplate
        {
            get => _singlePanelTemplate; set => _singlePanelTemplate = value;
        }


        public DataTemplate PanelTemplate
        {
            get => _panelTemplate; set => _panelTemplate = value;
        }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The type test is false for null, so a null item also gets PanelTemplate. A template
            // property left unset is returned as null, with no fallback to the base selector.
            if (item is SinglePanelViewModel)
            {
                return SinglePanelTemplate;
            }

            return PanelTemplate;
        }
    }
}
