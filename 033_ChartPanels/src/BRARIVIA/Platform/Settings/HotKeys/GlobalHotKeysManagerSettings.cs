/*
 * Global hot-key settings, serialized by Newtonsoft.Json through HotKeysConverter and stored under
 * SettingsKey.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Platform.Settings.HotKeys
{
    [JsonConverter(typeof(HotKeysConverter))]
    public class GlobalHotKeysManagerSettings : HotKeysManagerSettingsBase
    {
        public const string SettingsKey = "GlobalHotKeys";
    }
}
