/*
 * One rate entry read from JSON, pairing a future name with its rate and a time that Newtonsoft
 * parses into a DateTime.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages
{
    public class FtxRate
    {
        [Newtonsoft.Json.JsonProperty("future")]
        public string Future {get;set;}
        [Newtonsoft.Json.JsonProperty("rate")]
        public decimal Rate {get;set;}
        [Newtonsoft.Json.JsonProperty("time")]
        public System.DateTime Time { get; set; }
    }
}
