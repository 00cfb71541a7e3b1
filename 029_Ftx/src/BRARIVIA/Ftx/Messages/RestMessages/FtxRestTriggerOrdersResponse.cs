/*
 * Reply listing trigger orders: the shared success and error fields plus an FtxTriggerOrder array
 * under result.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

public class FtxRestTriggerOrdersResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
    public FtxTriggerOrder[] Orders { get; set; }
} // FtxRestTriggerOrdersResponse
