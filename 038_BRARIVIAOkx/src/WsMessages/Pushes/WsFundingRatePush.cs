/*
 * Funding rate push: instrument envelope plus a data array of rates.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

// ReSharper disable once InconsistentNaming
public class WsFundingRatePush : WsInstrumentResponse
{
    [JsonProperty("data")] public FundingRateInfo[] RateData { get; set; }
}
