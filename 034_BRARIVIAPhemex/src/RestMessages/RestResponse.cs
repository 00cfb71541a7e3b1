using Newtonsoft.Json;

namespace BRARIVIA.Phemex.RestMessages
{
    /// <summary>
    /// Generic envelope around every REST reply. Data is left at default(T) when the payload omits
    /// it, so check IsSuccessful before reading Data.
    /// </summary>
    public class RestResponse<T>
    {
        private int code;
        private string msg;
        private T data;

        /// <summary>
        /// error code. 0 means successful
        /// </summary>
        [JsonProperty("code")]
        public int Code
        {
            get => this.code;
            set => this.code = value;
        }

        /// <summary>
        /// error message
        /// </summary>
        [JsonProperty("msg")]
        public string Message
        {
            get => this.msg;
            set => this.msg = value;
        }

        /// <summary>
        /// return data
        /// </summary>
        [JsonProperty("data")]
        public T Data
        {
            get => this.data;
            set => this.data = value;
        }

        // based on code value
        public bool IsSuccessful() => Code == 0;
    }
}
