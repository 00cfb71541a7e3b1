/*
 * Holds hot-key data keyed by string in a dictionary that starts empty. Keys is excluded from
 * Newtonsoft.Json serialization.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using BRARIVIA.Docking.Behaviors.Keys;

using Utils.Common.Extensions;

namespace BRARIVIA.Platform.Settings.HotKeys;

public class HotKeysManagerSettingsBase
{
	private Dictionary<string, HotKeyData> keys = new Dictionary<string, HotKeyData> { };

	[JsonIgnore]
	public Dictionary<string, HotKeyData> Keys
	{
		get => keys;
		set => keys = value;
	}
}
