namespace BRARIVIA.Attributes.Editors;

/// <summary>
/// The kinds of data series that <see cref="DataSeriesEditorAttribute"/> names; the chart's
/// SeriesTemplateSelector keys its templates by them. No file names a kind yet.
/// </summary>
public enum DataSeriesTypes
{
}
