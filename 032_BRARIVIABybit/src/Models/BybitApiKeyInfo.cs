/*
 * Holds the details of one API key as read from JSON by Newtonsoft.Json. Each property is mapped
 * to a snake_case field name through JsonProperty. Apart from ToString, which renders every field
 * as an indented multi-line text block, the class is plain settable data with no checks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using Utils.Common;

namespace BRARIVIA.Bybit.Models
{
    public class BybitApiKeyInfo
    {
        [JsonProperty("api_key")]
        public string ApiKey { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("user_id")]
        public long UserId { get; set; }

        [JsonProperty("inviter_id")]
        public long InviterId { get; set; }

        [JsonProperty("ips")]
        public List<string> Ips { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("permissions")]
        public List<string> Permissions { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Nullable so that a JSON null can be stored here. ToString prints a null value as nothing
        /// between the quotes, for example "  - ExpiredAt: ''".
        /// </summary>
        [JsonProperty("expired_at")]
        public DateTime? ExpiredAt { get; set; }

        [JsonProperty("read_only")]
        public bool ReadOnly { get; set; }

        [JsonProperty("vip_level")]
        public string VipLevel { get; set; }

        [JsonProperty("mkt_maker_level")]
        public string MarketMakerLevel { get; set; }

        [JsonProperty("affiliate_id")]
        public long AffiliateId { get; set; }

        public override string ToString()
        {
            // The header already ends in CRLF, and the AppendLine right after adds another line
            // break. The result is a blank line between "Info: " and the first "  - Name: 'value'"
            // entry.
            var sb = new StringBuilder("Info: \r\n");
            sb.AppendLine();
            sb.AppendLine($"  - {nameof(ApiKey)}: '{ApiKey}'");
            sb.AppendLine($"  - {nameof(Type)}: '{Type}'");
            sb.AppendLine($"  - {nameof(UserId)}: '{UserId}'");
            sb.AppendLine($"  - {nameof(InviterId)}: '{InviterId}'");
            // The lists go through the ArrayToString extension from Utils.Common, because List's
            // own ToString would print only the type name and not the addresses.
            sb.AppendLine($"  - {nameof(Ips)}: '{Ips.ArrayToString()}'");
            sb.AppendLine($"  - {nameof(Note)}: '{Note}'");
            sb.AppendLine($"  - {nameof(Permissions)}: '{Permissions.ArrayToString()}'");
            sb.AppendLine($"  - {nameof(CreatedAt)}: '{CreatedAt}'");
            sb.AppendLine($"  - {nameof(ExpiredAt)}: '{ExpiredAt}'");
            sb.AppendLine($"  - {nameof(ReadOnly)}: '{ReadOnly}'");
            sb.AppendLine($"  - {nameof(VipLevel)}: '{VipLevel}'");
            sb.AppendLine($"  - {nameof(MarketMakerLevel)}: '{MarketMakerLevel}'");
            sb.AppendLine($"  - {nameof(AffiliateId)}: '{AffiliateId}'");
            // Ends the block with an empty line, so several of these blocks written one after
            // another stay visually separated.
            sb.AppendLine();
            return sb.ToString();
        }
    }
}
