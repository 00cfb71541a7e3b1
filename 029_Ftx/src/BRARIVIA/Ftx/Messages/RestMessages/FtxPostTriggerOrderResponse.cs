/*
 * Reply to posting a trigger order: the shared success and error fields plus the created order,
 * read from the result key.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

public class FtxPostTriggerOrderResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
	public FtxTriggerOrder TriggerOrder { get; set; }
} // FtxPostTriggerOrderResponse
