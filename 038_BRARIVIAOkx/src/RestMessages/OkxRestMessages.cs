using System.Linq;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json.Linq;

namespace BRARIVIA.Okx.RestMessages
{
    public class InstrumentRestResponse : RestResponse
    {
        /// <summary>
        /// Only the "data" array is mapped here; any status fields come from RestResponse. When the
        /// reply has no "data" key, Newtonsoft leaves this property null, so callers should check
        /// it before iterating.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("data")]
        public InstrumentInfo[] Instruments { get; set; }
    }

    /// <summary>
    /// Represents an instrument response from the Okex REST API.
    /// </summary>
    public class InstrumentInfo
    {
        /// <summary>
        /// Every numeric field on this type (sizes, tick, contract value, leverage, times) is kept
        /// as the exchange's string and is not parsed here. Callers must parse them, and an empty
        /// string must be handled rather than assumed to be a number.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("instType")]
        public string InstType { get; set; }

        [Newtonsoft.Json.JsonProperty("instId")]
        public string InstId { get; set; }

        [Newtonsoft.Json.JsonProperty("instFamily")]
        public string InstFamily { get; set; }

        [Newtonsoft.Json.JsonProperty("uly")]
        public string Uly { get; set; }

        [Newtonsoft.Json.JsonProperty("category")]
        public string Category { get; set; }

        [Newtonsoft.Json.JsonProperty("baseCcy")]
        public string BaseCcy { get; set; }

        [Newtonsoft.Json.JsonProperty("quoteCcy")]
        public string QuoteCcy { get; set; }

        [Newtonsoft.Json.JsonProperty("settleCcy")]
        public string SettleCcy { get; set; }

        /// <summary>
        /// Contract value, multiplier and value currency are read as a set to size one contract;
        /// they are meaningful only for instrument types that have contracts.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ctVal")]
        public string CtVal { get; set; }

        [Newtonsoft.Json.JsonProperty("ctMult")]
        public string CtMult { get; set; }

        [Newtonsoft.Json.JsonProperty("ctValCcy")]
        public string CtValCcy { get; set; }

        [Newtonsoft.Json.JsonProperty("optType")]
        public string OptType { get; set; }

        [Newtonsoft.Json.JsonProperty("stk")]
        public string Stk { get; set; }

        /// <summary>
        /// Listing and expiry times arrive as strings and are left unconverted; an instrument with
        /// no expiry may carry an empty value.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("listTime")]
        public string ListTime { get; set; }

        [Newtonsoft.Json.JsonProperty("expTime")]
        public string ExpTime { get; set; }

        [Newtonsoft.Json.JsonProperty("lever")]
        public string Lever { get; set; }

        /// <summary>
        /// Tick, lot and minimum size are the rounding and lower limits an order price and quantity
        /// must respect before a request is sent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tickSz")]
        public string TickSz { get; set; }

        [Newtonsoft.Json.JsonProperty("lotSz")]
        public string LotSz { get; set; }

        [Newtonsoft.Json.JsonProperty("minSz")]
        public string MinSz { get; set; }

        [Newtonsoft.Json.JsonProperty("ctType")]
        public string CtType { get; set; }

        [Newtonsoft.Json.JsonProperty("alias")]
        public string Alias { get; set; }

        [Newtonsoft.Json.JsonProperty("state")]
        public string State { get; set; }

        [Newtonsoft.Json.JsonProperty("maxLmtSz")]
        public string MaxLmtSz { get; set; }

        [Newtonsoft.Json.JsonProperty("maxMktSz")]
        public string MaxMktSz { get; set; }

        [Newtonsoft.Json.JsonProperty("maxTwapSz")]
        public string MaxTwapSz { get; set; }

        [Newtonsoft.Json.JsonProperty("maxIcebergSz")]
        public string MaxIcebergSz { get; set; }

        [Newtonsoft.Json.JsonProperty("maxTriggerSz")]
        public string MaxTriggerSz { get; set; }

        [Newtonsoft.Json.JsonProperty("maxStopSz")]
        public string MaxStopSz { get; set; }
    }

    /// <summary>
    /// Body for cancelling an ordinary order; both the order id and the instrument id are sent
    /// under the exchange's key names.
    /// </summary>
    public class CancelOrderRequest
    {
        [Newtonsoft.Json.JsonProperty("ordId")]
        public string OrdId { get; set; }

        [Newtonsoft.Json.JsonProperty("instId")]
        public string InstId { get; set; }
    }

    /// <summary>
    /// Stop orders are cancelled by their "algoId" rather than "ordId", so an ordinary order id
    /// placed here will not match a stop order.
    /// </summary>
    public class CancelStopOrderRequest
    {
        [Newtonsoft.Json.JsonProperty("algoId")]
        public string AlgoId { get; set; }

        [Newtonsoft.Json.JsonProperty("instId")]
        public string InstId { get; set; }
    }

    /// <summary>
    /// Currency and chain data from the exchange. The same token can appear once per chain, so Ccy
    /// alone does not identify an entry.
    /// </summary>
    public class OkxCurrency
    {
        /// <summary>
        /// Whether this currency can direct deposit. true: yes, false: no
        /// </summary>
        [Newtonsoft.Json.JsonProperty("canDep")]
        public bool CanDep { get; set; }

        /// <summary>
        /// Whether it can be transferred within the platform. true: yes, false: no
        /// </summary>
        [Newtonsoft.Json.JsonProperty("canInternal")]
        public bool CanInternal { get; set; }

        /// <summary>
        /// Whether this currency can direct withdrawal. true: yes, false: no
        /// </summary>
        [Newtonsoft.Json.JsonProperty("canWd")]
        public bool CanWd { get; set; }

        /// <summary>
        /// Token, such as BTC
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ccy")]
        public string Ccy { get; set; }

        /// <summary>
        /// Chain name, such as "BTC-Bitcoin", "BTC-Bitcoin-ERC20", "BTC-Bitcoin-Omni"
        /// </summary>
        [Newtonsoft.Json.JsonProperty("chain")]
        public string Chain { get; set; }

        /// <summary>
        /// The C# name starts with "Cep" while the JSON key is "depQuotaFixed"; serialization goes
        /// by the attribute, so renaming the property does not change the wire format, but code
        /// referring to it must use the name as it stands.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("depQuotaFixed")]
        public string CepQuotaFixed { get; set; }

        /// <summary>
        /// Token logo link
        /// </summary>
        [Newtonsoft.Json.JsonProperty("logoLink")]
        public string LogoLink { get; set; }

        /// <summary>
        /// Whether main net. true: main net, false: test net
        /// </summary>
        [Newtonsoft.Json.JsonProperty("mainNet")]
        public bool MainNet { get; set; }

        /// <summary>
        /// maximum withdrawal fee
        /// </summary>
        [Newtonsoft.Json.JsonProperty("maxFee")]
        public string MaxFee { get; set; }

        /// <summary>
        /// maximum single withdrawal amount
        /// </summary>
        [Newtonsoft.Json.JsonProperty("maxWd")]
        public string MaxWd { get; set; }

        /// <summary>
        /// Minimum deposit amount
        /// </summary>
        [Newtonsoft.Json.JsonProperty("minDep")]
        public string MinDep { get; set; }

        /// <summary>
        /// mininum number of block confirmation for Deposit
        /// </summary>
        [Newtonsoft.Json.JsonProperty("minDepArrivalConfirm")]
        public string MinDepArrivalConfirm { get; set; }

        /// <summary>
        /// minimum withdrawal fee
        /// </summary>
        [Newtonsoft.Json.JsonProperty("minFee")]
        public string MinFee { get; set; }

        /// <summary>
        /// minimum single withdrawal amount
        /// </summary>
        [Newtonsoft.Json.JsonProperty("minWd")]
        public string MinWd { get; set; }

        /// <summary>
        /// minimum number of block confirmation for withdrawn transaction IDs generated
        /// </summary>
        [Newtonsoft.Json.JsonProperty("minWdUnlockConfirm")]
        public string MinWdUnlockConfirm { get; set; }

        /// <summary>
        /// Chinese name of token
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// whether Tag/Memo information is required for withdrawal. true: yes, false: no
        /// </summary>
        [Newtonsoft.Json.JsonProperty("needTag")]
        public bool NeedTag { get; set; }

        /// <summary>
        /// Fixed deposit quota already used; it pairs with CepQuotaFixed.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("usedDepQuotaFixed")]
        public string UsedDepQuotaFixed { get; set; }

        /// <summary>
        /// past 24h withdrawal quota used
        /// </summary>
        [Newtonsoft.Json.JsonProperty("usedWdQuota")]
        public string UsedWdQuota { get; set; }

        /// <summary>
        /// Withdrawal quota; compare it with UsedWdQuota to find what remains.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("wdQuota")]
        public string WdQuota { get; set; }

        /// <summary>
        /// minimum withdrawal amount precision
        /// </summary>
        [Newtonsoft.Json.JsonProperty("wdTickSz")]
        public string WdTickSz { get; set; }
    }

    public class CurrencyResponse : RestResponse
    {

        /// <summary>
        /// The currency list maps from "data", as in the other responses here; a missing key leaves
        /// it null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("data")]
        public OkxCurrency[] Currencies
        {
            get;
            set;
        }
    }

    public class FeeResponse : RestResponse
    {

        /// <summary>
        /// Fee entries mapped from "data"; their shape is given by OkxFee.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("data")]
        public OkxFee[] Fees
        {
            get;
            set;
        }
    }

    public class LeverageResponse : RestResponse
    {

        /// <summary>
        /// Leverage entries mapped from "data"; their shape is given by OkxLeverage.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("data")]
        public OkxLeverage[] Levs
        {
            get;
            set;
        }
    }
}
