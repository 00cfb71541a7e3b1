using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.Rest.Models;

/// <summary>
/// Answer to the instrument request: every instrument of the exchange.
/// </summary>
internal sealed class InstrumentResult : BaseRestResponse<InstrumentData[]>
{
	public InstrumentResult() : base(MessageChannelTypes.Instrument)
	{
	}
}
