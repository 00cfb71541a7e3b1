/*
 * Stores per-instrument commission values as an array saved under Key.
 */
using Newtonsoft.Json;
using System;

namespace BRARIVIA.Platform.Settings.Common
{
    public class CommissionDataSettings
    {
        public string Instrument { get; set; }

        public decimal Commission { get; set; }
    }

    public class CommissionsSettings
    {
        public const string Key = "Commission";
        
        public CommissionsSettings()
        {
        }
                
        /// <summary>
        /// Newtonsoft writes and reads no type-name metadata for this array, whatever the
        /// serializer's own TypeNameHandling; it defaults to an empty array.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        public CommissionDataSettings[] Commissions { get; set; } = Array.Empty<CommissionDataSettings>();
    }
}
