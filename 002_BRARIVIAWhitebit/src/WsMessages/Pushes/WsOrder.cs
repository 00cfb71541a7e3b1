/*
 * Order state as carried in pushes, with snake_case JSON names mapped through JsonProperty
 * attributes. Price, amount, fee and deal fields keep their string form, so no numeric parsing or
 * rounding happens during deserialization.
 */
using Newtonsoft.Json;
using BRARIVIA.Whitebit.WsMessages.Enums;

namespace BRARIVIA.Whitebit.WsMessages.Pushes;

[Serializable]
public class WsOrder
{
    [JsonProperty("id")]
    public long Id { get; set; }
    [JsonProperty("market")]
    public string? Market { get; set; }
    /// <summary>
    /// Type and Side are read into enums, so the JSON values have to match WsOrderType and
    /// WsOrderSide members.
    /// </summary>
    [JsonProperty("type")]
    public WsOrderType Type { get; set; }
    [JsonProperty("side")]
    public WsOrderSide Side { get; set; }
    [JsonProperty("post_only")]
    public bool PostOnly { get; set; }
    /// <summary>
    /// Decimal keeps any fractional part of these timestamps exactly, without binary floating-point
    /// rounding.
    /// </summary>
    [JsonProperty("ctime")]
    public decimal Ctime { get; set; }
    [JsonProperty("mtime")]
    public decimal Mtime { get; set; }
    [JsonProperty("price")]
    public string? Price { get; set; }

    [JsonProperty("activation_price")]
    public string? ActivationPrice { get; set; }

    [JsonProperty("activation_condition")]
    public string? ActivationCondition { get; set; }

    /// <summary>
    /// Nullable, so a missing "activated" field stays null instead of becoming 0. The lowercase C#
    /// name does not matter, because the attribute fixes the JSON key.
    /// </summary>
    [JsonProperty("activated")]
    public int? activated { get; set; }
    [JsonProperty("amount")]
    public string? Amount { get; set; }
    [JsonProperty("taker_fee")]
    public string? TakerFee { get; set; }

    [JsonProperty("maker_fee")]
    public string? MakerFee { get; set; }
    [JsonProperty("left")]
    public string? Left { get; set; }

    [JsonProperty("deal_stock")]
    public string? DealStock { get; set; }

    [JsonProperty("deal_money")]
    public string? DealMoney { get; set; }

    [JsonProperty("deal_fee")]
    public string? DealFee { get; set; }

    [JsonProperty("client_order_id")]
    public string? ClientOrderId { get; set; }
}
