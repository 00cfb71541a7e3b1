namespace SyveFen.Indicators.IndicatorsParameters;

public partial class BaseIndicatorSettings
{
    /// <summary>
    /// Tells apart indicators of one kind on one chart in their names ("BarTimer2").
    /// </summary>
    public int InstanceNumber { get; set; }
}
