namespace BRARIVIA.Attributes.Editors;

using System;

/// <summary>
/// On a data series type: the kind of series, by which the property grid picks its editor.
/// </summary>
public class DataSeriesEditorAttribute : Attribute
{
    public DataSeriesEditorAttribute(DataSeriesTypes dataSeriesType)
    {
        DataSeriesType = dataSeriesType;
    }

    public DataSeriesTypes DataSeriesType { get; }
}
