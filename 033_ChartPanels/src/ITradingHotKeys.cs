/// <summary>
/// The DOM's hot keys as the container hands them to the DOM panel (SmartDomHotKeySettings).
/// </summary>
internal interface ITradingHotKeys
{
}
