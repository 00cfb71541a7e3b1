using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

/// <summary>
/// Per-currency entry of a balance push, read by Newtonsoft.Json by the names in each JsonProperty
/// attribute. Every amount stays a string exactly as sent, so no precision is lost to double or
/// decimal conversion before the caller parses it. A field absent from the message, as liab can be
/// when a currency has no liabilities, is left null rather than zero, so callers must check for
/// null before parsing. Time is kept as the raw string too and is not converted to a DateTime here.
/// Renaming a property is harmless, but changing a JsonProperty name stops that field from being
/// filled, with no error raised.
/// </summary>
public class BalanceInfo
{
    /// <summary>
    /// Available balance (cash - used for margin - staked).
    /// </summary>
    [JsonProperty("availBal")]
    public string AvailBal { get; set; }
    
    /// <summary>
    /// Available equity of a currency.
    /// </summary>
    [JsonProperty("availEq")]
    public string AvailEq { get; set; }
    
    /// <summary>
    /// Currency.
    /// </summary>
    [JsonProperty("ccy")]
    public string Ccy { get; set; }

    /// <summary>
    /// Cash balance.
    /// </summary>
    [JsonProperty("cashBal")]
    public string CashBal { get; set; }

    /// <summary>
    /// The time stamp of the latest balanceInfo change.
    /// </summary>
    [JsonProperty("uTime")]
    public string Time { get; set; }

    /// <summary>
    /// Discount equity of a currency. This is used for the collateral asset, not for the margin calculation.
    ///
    /// Applicable to Multi-currency margin and Portfolio margin mode of .Spot/MARGIN, Futures cross mode and Perpetual swap cross mode.
    /// </summary>
    [JsonProperty("disEq")]
    public string DisEq { get; set; }

    /// <summary>
    /// Equity of a currency.
    /// </summary>
    [JsonProperty("eq")]
    public string Eq { get; set; }

    /// <summary>
    /// The currency equity in USD.
    /// </summary>
    [JsonProperty("eqUsd")]
    public string EqUsd { get; set; }

    /// <summary>
    /// Frozen balance.
    /// </summary>
    [JsonProperty("frozenBal")]
    public string FrozenBal { get; set; }

    /// <summary>
    /// Accrued interest of a currency, only applicable to Multi-currency margin and Portfolio margin mode of Spot/MARGIN.
    /// </summary>
    [JsonProperty("interest")]
    public string Interest { get; set; }

    /// <summary>
    /// Cross margin equity of an isolated margin account. Applicable to .Spot/MARGIN, FUTURES isolated margin under .Spot/MARGIN, FUTURES/SWAP isolated margin under multi-currency margin mode and portfolio margin mode.
    /// </summary>
    [JsonProperty("isoEq")]
    public string IsoEq { get; set; }
    
    /// <summary>
    /// Liabilities of currency.
    ///
    /// This parameter does not exist in the account channel data from the business WebSocket private channel (wss://ws.okx.com:8443/ws/v5/business) when there are no liabilities in the currency.
    /// </summary>
    [JsonProperty("liab")]
    public string Liab { get; set; }
    
    /// <summary>
    /// Max loan of currency.
    /// </summary>
    [JsonProperty("maxLoan")]
    public string MaxLoan { get; set; }

    /// <summary>
    /// Maintenance margin ratio, the unit is %.
    ///
    /// This parameter only appears in the account channel PUSH data subscribed with the API key from the responsible subAccount which has a margin-mode liability trade.
    /// </summary>
    [JsonProperty("mgnRatio")]
    public string MgnRatio { get; set; }

    /// <summary>
    /// The notional value of positions in USD for Spot assets, and notional value is the quantity of contracts * contract multiplier * the price of the underlying asset.
    /// </summary>
    [JsonProperty("notionalLever")]
    public string NotionalLever { get; set; }

    /// <summary>
    /// Spot, margin and Multi-currency margin trade order frozen amount
    /// </summary>
    [JsonProperty("ordFrozen")]
    public string OrdFrozen { get; set; }

    /// <summary>
    /// Unrealized profit and loss
    /// </summary>
    [JsonProperty("upl")]
    public string Upl { get; set; }

    /// <summary>
    /// Liabilities due to Unrealized loss of cross margin under single-currency margin.
    ///
    /// Applicable to Single-currency margin.
    /// </summary>
    [JsonProperty("uplLiab")]
    public string UplLiab { get; set; }
    
    /// <summary>
    /// Cross liabilities of currency.
    /// </summary>
    [JsonProperty("crossLiab")]
    public string CrossLiab { get; set; }
    
    /// <summary>
    /// Isolated liabilities of currency.
    /// </summary>
    [JsonProperty("isoLiab")]
    public string IsoLiab { get; set; }
    
    /// <summary>
    /// Coin price in USD.
    /// </summary>
    [JsonProperty("coinUsdPrice")]
    public string CoinUsdPrice { get; set; }
    
    /// <summary>
    /// Strategy equity
    /// </summary>
    [JsonProperty("stgyEq")]
    public string StgyEq { get; set; }
    
    /// <summary>
    /// Spot in use amount.
    /// </summary>
    [JsonProperty("spotInUseAmt")]
    public string SpotInUseAmt { get; set; }
    
    /// <summary>
    /// Isolated unrealized profit and loss of currency.
    /// </summary>
    [JsonProperty("isoUpl")]
    public string IsoUpl { get; set; }
}
