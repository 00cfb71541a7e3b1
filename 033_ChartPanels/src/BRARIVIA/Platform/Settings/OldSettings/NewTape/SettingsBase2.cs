namespace BRARIVIA.Platform.Settings.OldSettings.NewTape;

using System.Runtime.Serialization;

/// <summary>
/// Base of the old tape settings contracts (<see cref="WPFTapeSettings"/>); it adds no stored member.
/// </summary>
[DataContract]
public abstract class SettingsBase2
{
}
