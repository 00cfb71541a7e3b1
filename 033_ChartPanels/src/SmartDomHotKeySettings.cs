/*
 * Exposes SmartDOM hot-key bindings as properties that read and write through the base GetHotKey
 * and SetHotKey, keyed by property name and stored under the settings key "SmartDOM". Display
 * attributes give each binding a localized name, a Common or Trading group and a sort order. The
 * class also reports shared group index 2 through IGroupIndexHolder and shows a localized title.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Localization;
using Utils.Common.Settings;
using BRARIVIA.Core.CommandImpl;
using BRARIVIA.Platform.Settings.HotKeys;

using static BRARIVIA.Core.ServiceLocator;
using System.ComponentModel.DataAnnotations;

sealed class SmartDomHotKeySettings : HotKeysViewModelBase<SmartDOMHotKeysManagerSettings>, ITradingHotKeys, IGroupIndexHolder
{
    /// <summary>
    /// One-element array holding 2, returned by the explicit SharedGroupIndexes implementation at
    /// the end of the class.
    /// </summary>
    readonly int[] _sharedGroupIndexes = new int[1] { 2 };

    public SmartDomHotKeySettings(SettingsGroup settingsGroup)
        : base(settingsGroup)
    { }

    [Display(ResourceType = typeof(Strings), Name = "Center", GroupName = "Common", Order = 0)]
    public HotKeyData CenterDom
    {
        // nameof makes the key the property's name, so renaming the property changes the string
        // passed to both GetHotKey and SetHotKey.
        get => GetHotKey(nameof(CenterDom));
        set => SetHotKey(value, nameof(CenterDom));
    }

    [Display(ResourceType = typeof(Strings), Name = "CenterAll", GroupName = "Common", Order = 1)]
    public HotKeyData CenterAll
    {
        get => GetHotKey(nameof(CenterAll));
        set => SetHotKey(value, nameof(CenterAll));
    }

    /// <summary>
    /// Order is the position within the displayed properties; the Trading entries here use 13 to 17
    /// in sequence.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "ClearTrades", GroupName = "Trading", Order = 13)]
    public HotKeyData ClearTrades
    {
        get => GetHotKey(nameof(ClearTrades));
        set => SetHotKey(value, nameof(ClearTrades));
    }

    [Display(ResourceType = typeof(Strings), Name = "ClearAllCurrentTrades", GroupName = "Trading", Order = 14)]
    public HotKeyData ClearAllCurrentTrades
    {
        get => GetHotKey(nameof(ClearAllCurrentTrades));
        set => SetHotKey(value, nameof(ClearAllCurrentTrades));
    }

    [Display(ResourceType = typeof(Strings), Name = "ClearBidCurrentTrades", GroupName = "Trading", Order = 15)]
    public HotKeyData ClearBidCurrentTrades
    {
        get => GetHotKey(nameof(ClearBidCurrentTrades));
        set => SetHotKey(value, nameof(ClearBidCurrentTrades));
    }

    [Display(ResourceType = typeof(Strings), Name = "ClearAskCurrentTrades", GroupName = "Trading", Order = 16)]
    public HotKeyData ClearAskCurrentTrades
    {
        get => GetHotKey(nameof(ClearAskCurrentTrades));
        set => SetHotKey(value, nameof(ClearAskCurrentTrades));
    }

    [Display(ResourceType = typeof(Strings), Name = "ClearAllDepthChanges", GroupName = "Trading", Order = 17)]
    public HotKeyData ClearAllDepthChanges
    {
        get => GetHotKey(nameof(ClearAllDepthChanges));
        set => SetHotKey(value, nameof(ClearAllDepthChanges));
    }

    /// <summary>
    /// Hidden from property browsing; only supplies the localized Modules group name for this
    /// settings page.
    /// </summary>
    [Browsable(false)]
    public override string GroupName => Strings.Modules;

    /// <summary>
    /// Every binding here is read and written under this key.
    /// </summary>
    protected override string GetSettingsKey() => "SmartDOM";

    /// <summary>
    /// Localized title used wherever the object is shown as text.
    /// </summary>
    public override string ToString()
    {
        return Strings.SmartDomHotKeys;
    }
    /// <summary>
    /// Explicit implementation, reachable only through the IGroupIndexHolder interface.
    /// </summary>
    int[] IGroupIndexHolder.SharedGroupIndexes => _sharedGroupIndexes;
}
