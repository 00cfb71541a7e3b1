namespace BRARIVIA.Bitget;

/// <summary>
/// The leverage an instrument takes: its range, the step between values and the values offered.
/// </summary>
public class SecurityLeverage
{
    public decimal LeverageIncrement { get; set; }

    public (decimal, decimal) LeverageRange { get; set; }

    public decimal[] LeverageSections { get; set; }
}
