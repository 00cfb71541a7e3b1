/*
 * Platform settings: a data path fixed at construction, plus the value-area percent read from
 * Candle's static setting.
 */
#nullable enable
using OBVENO.Indicators;

internal sealed class PlatformSettings2 : IPlatformSettings
{
    private readonly string _dataPath;

    public PlatformSettings2(string dataPath)
    {
        _dataPath = dataPath;
    }
    public int ValueAreaPercent => OBVENO.Types.Candle.ValueAreaPercent;


    public string DataPath => _dataPath;
}
