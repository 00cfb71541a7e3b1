/*
 * Holds a grid control's stored state as one opaque string, which is null until set.
 */
namespace BRARIVIA.Platform.Settings.Strategies;

public class StrategiesListSettings
{
    string _gridControlStore;

    public string GridControlStore { get => _gridControlStore; set => _gridControlStore = value; }
}
