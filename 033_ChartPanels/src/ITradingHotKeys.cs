using System.ComponentModel;

/// <summary>
/// The SmartDOM's shortcuts (SmartDomHotKeySettings) as its view model holds them.
/// </summary>
public interface ITradingHotKeys : INotifyPropertyChanged
{
}
