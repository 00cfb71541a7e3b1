/*
 * Deal record with no JsonProperty attributes, so Json.NET matches JSON names to these property
 * names without regard to case; price, amount and fee are kept as strings.
 */
namespace BRARIVIA.Whitebit.WsMessages.Pushes;

public class WsDeal
{
    public long Id { get; set; }

    public decimal Time { get; set; }
    public string? Market { get; set; }
    public long OrderId { get; set; }
    public string? Price { get; set; }
    public string? Amount { get; set; }
    public string? Fee { get; set; }
    public string? ClientId { get; set; }
}
