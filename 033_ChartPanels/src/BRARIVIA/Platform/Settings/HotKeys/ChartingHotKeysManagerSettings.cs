/*
 * Charting hot-key settings, serialized by Newtonsoft.Json through HotKeysConverter and stored
 * under SetingsKey.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Platform.Settings.HotKeys
{
    [JsonConverter(typeof(HotKeysConverter))]
    public class ChartingHotKeysManagerSettings : HotKeysManagerSettingsBase
    {
        public const string SetingsKey = "ChartingHotkeys";
    }
}
