namespace BRARIVIA.Bitget;

/// <summary>
/// The connector's order books (the platform's <see cref="OBVENO.DataFeedsCore.Dom.DomBuilder"/>); the book channel is
/// subscribed with the security's other channels (<see cref="BitgetConnector.LinkSecurity"/>).
/// </summary>
public class DomBuilder : OBVENO.DataFeedsCore.Dom.DomBuilder
{
}
