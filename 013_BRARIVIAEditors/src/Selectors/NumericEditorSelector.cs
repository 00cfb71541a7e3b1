/*
 * Chooses between a spin edit template and a track bar template for a numeric property grid row,
 * based on a NumericEditorAttribute found on the row's property.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Editors.Extensions;
using DevExpress.Xpf.PropertyGrid;

namespace BRARIVIA.Editors.Selectors;

public class NumericEditorSelector : DataTemplateSelector
{
    private DataTemplate spinEditTemplate;
    private DataTemplate trackBarEditTemplate;
    public DataTemplate SpinEditTemplate { get => spinEditTemplate; set => spinEditTemplate = value; }

    public DataTemplate TrackBarEditTemplate { get => trackBarEditTemplate; set => trackBarEditTemplate = value; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        var rowData = (RowData)item;
        // Casting a non-RowData item throws; a null row or no attributes leaves editors null, and
        // with several NumericEditor attributes only the first counts.
        var editors = rowData?.TryGetPropertyAttributes(out _)?.OfType<NumericEditorAttribute>().FirstOrDefault();

        // Only an explicit TrackBar editor type picks the track bar; no attribute or any other
        // editor type falls back to the spin template.
        if (editors is { EditorType: NumericEditorTypes.TrackBar })
        {
            return TrackBarEditTemplate;
        }

        return SpinEditTemplate;
    }
}
