using OBVENO.Indicators;

/// <summary>
/// Creates an indicator from its saved name and gives the name an indicator is saved under.
/// </summary>
public interface IIndicatorFactory
{
    Indicator CreateIndicator(string name, IIndicatorDataProvider dataProvider);

    string GetIndicatorName(Indicator indicator);
}
