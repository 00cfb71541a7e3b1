/*
 * SmartDOM hot-key settings, serialized by Newtonsoft.Json through HotKeysConverter and stored
 * under SettingsKey.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Platform.Settings.HotKeys
{
    [JsonConverter(typeof(HotKeysConverter))]
    public class SmartDOMHotKeysManagerSettings : HotKeysManagerSettingsBase
    {
        public const string SettingsKey = "SmartDOMHotKeys";
    }
}
