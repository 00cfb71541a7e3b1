/*
 * Reply whose result key holds a single time value, which Newtonsoft reads into a DateTime.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

public class FtxTimeResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
    public System.DateTime Time { get; set; }
} // FtxTimeResponse
