/*
 * Base for REST replies, holding the success flag and error text that each derived response
 * inherits alongside its own result field.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

public class FtxWebResponse
{
	[Newtonsoft.Json.JsonProperty("success")]
	public bool Success { get; set; }
	[Newtonsoft.Json.JsonProperty("error")]
	public string Error { get; set; }
}
