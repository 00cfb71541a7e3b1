/*
 * Generic envelope for a REST reply, mapped by the DataContract serializer from snake_case JSON
 * fields onto properties, with the payload typed by T in Result. Because EmitDefaultValue is false
 * on every member, nulls and zeros are left out when serializing. ToString prints each field on
 * its own line for logging.
 */
using System.Runtime.Serialization;
using Utils.Common;

namespace BRARIVIA.Bybit.Messages
{
    [DataContract]
    public class BybitWebResponse<T>
    {
        /// <summary>
        /// Nullable, so a reply without ret_code leaves null rather than 0.
        /// </summary>
        [DataMember(Name = "ret_code", EmitDefaultValue = false)]
        public int? RetCode { get; set; }

        [DataMember(Name = "ret_msg", EmitDefaultValue = false)]
        public string RetMsg { get; set; }

        [DataMember(Name = "ext_code", EmitDefaultValue = false)]
        public string ExtCode { get; set; }

        [DataMember(Name = "ext_info", EmitDefaultValue = false)]
        public string ExtInfo { get; set; }

        [DataMember(Name = "result", EmitDefaultValue = false)]
        public T Result { get; set; }

        [DataMember(Name = "time_now", EmitDefaultValue = false)]
        public string TimeNow { get; set; }

        /// <summary>
        /// These three are not nullable, so an absent field reads as 0 and cannot be told apart
        /// from a real 0.
        /// </summary>
        [DataMember(Name = "rate_limit_status", EmitDefaultValue = false)]
        public int RateLimitStatus { get; set; }

        [DataMember(Name = "rate_limit", EmitDefaultValue = false)]
        public int RateLimit { get; set; }

        [DataMember(Name = "rate_limit_reset_ms", EmitDefaultValue = false)]
        public long RateLimitResetMs { get; set; }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder("Web Response");
            sb.AppendLine();
            sb.AppendLine($"RetCode          => {RetCode}");
            sb.AppendLine($"RetMsg           => {RetMsg}");
            sb.AppendLine($"ExtCode          => {ExtCode}");
            sb.AppendLine($"ExtInfo          => {ExtInfo}");
            // Result goes through the ArrayToString extension from Utils.Common rather than its
            // own ToString.
            sb.AppendLine($"Result           => {Result.ArrayToString()}");
            sb.AppendLine($"TimeNow          => {TimeNow}");
            sb.AppendLine($"RateLimitStatus  => {RateLimitStatus}");
            sb.AppendLine($"RateLimit        => {RateLimit}");
            sb.AppendLine($"RateLimitResetMs => {RateLimitResetMs}");
            sb.AppendLine("==================");

            return sb.ToString();
        }
    }
}
