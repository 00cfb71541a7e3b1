using System.ComponentModel;
using BRARIVIA.Docking.Behaviors.Keys;

/// <summary>
/// The five volume preset shortcuts of the volume selector.
/// </summary>
public interface IVolumeHotKeys : INotifyPropertyChanged
{
    HotKeyData Volume1 { get; set; }

    HotKeyData Volume2 { get; set; }

    HotKeyData Volume3 { get; set; }

    HotKeyData Volume4 { get; set; }

    HotKeyData Volume5 { get; set; }
}
