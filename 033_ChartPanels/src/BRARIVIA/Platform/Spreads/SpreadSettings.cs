/*
 * Holds the spread configuration: formula text, a spread type, a point-value calculation flag and
 * tick size handling. The defaults are an empty formula, type Tick (the first enum member, value
 * zero), automatic tick size on and a custom tick size of 0.0001.
 */
namespace BRARIVIA.Platform.Spreads;

public class SpreadSettings
{
    bool _isCalculationByPointValue;
    SpreadType _type;
    string _formula = string.Empty;
    bool _autoTickSize = true;
    double _customTickSize = 0.0001;

    public SpreadSettings()
    {
    }

    public string Formula { get => _formula; set => _formula = value; }
    public SpreadType Type { get => _type; set => _type = value; }

    public bool IsCalculationByPointValue { get => _isCalculationByPointValue; set => _isCalculationByPointValue = value; }

    public bool AutoTickSize { get => _autoTickSize; set => _autoTickSize = value; }

    /// <summary>
    /// Stored as a double with no range check, so zero or negative values are accepted.
    /// </summary>
    public double CustomTickSize { get => _customTickSize; set => _customTickSize = value; }

    public enum SpreadType
    {
        Tick,
        Long,
        Short,
        General
    }
}
