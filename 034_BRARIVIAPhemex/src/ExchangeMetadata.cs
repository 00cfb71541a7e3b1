namespace BRARIVIA.Phemex;

/// <summary>
/// What the exchange allows for a position's leverage: its step, its range and the sections the
/// platform's leverage editor offers.
/// </summary>
public class ExchangeMetadata
{
    public decimal LeverageIncrement { get; set; }

    public (decimal Min, decimal Max) LeverageRange { get; set; }

    public decimal[] LeverageSections { get; set; }
}
