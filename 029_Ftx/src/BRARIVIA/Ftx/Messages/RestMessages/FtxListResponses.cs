namespace BRARIVIA.Ftx.Messages.RestMessages;

/// <summary>
/// The "result" array lists the markets.
/// </summary>
public class FtxMarketsResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
    public FtxMarket[] Markets { get; set; }
}

/// <summary>
/// The "result" array lists the futures.
/// </summary>
public class FtxFuturesResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
    public FutureInfo[] Futures { get; set; }
}

/// <summary>
/// The "result" array lists the futures' funding rates.
/// </summary>
public class FtxFundingRatesResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
    public FtxRate[] Rates { get; set; }
}

/// <summary>
/// The "result" array lists the account's futures positions.
/// </summary>
public class FtxPositionsResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
    public FtxPosition[] Positions { get; set; }
}
