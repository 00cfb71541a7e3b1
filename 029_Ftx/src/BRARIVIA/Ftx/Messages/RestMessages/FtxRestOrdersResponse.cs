/*
 * Reply listing orders: the shared status fields plus an FtxOrder array read from the result key.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

public class FtxRestOrdersResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
    public FtxOrder[] Orders { get; set; }
}
