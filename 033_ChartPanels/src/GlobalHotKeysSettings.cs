/*
 * Exposes the workspace-wide hot keys as bindable properties on top of HotKeysViewModelBase, which
 * stores and returns the actual key data. Each property forwards to GetHotKey and SetHotKey with
 * its own name. Each property's Display attribute pulls its caption, an optional description and a
 * group caption from the Strings resources, so an editor can show the keys grouped under opening
 * modules, market replay, layouts and alerts. The settings key, group caption and empty
 * shared-index list come from fixed members. The two bookkeeping properties are marked
 * Browsable(false) so they stay out of the hot key list.
 */
using System;
using System.ComponentModel;
using Utils.Common.Settings;
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.HotKeys;

/// <summary>
/// The base type is closed over GlobalHotKeysManagerSettings, and the constructor hands the
/// SettingsGroup to it unchanged.
/// </summary>
internal sealed class GlobalHotKeysSettings : HotKeysViewModelBase<GlobalHotKeysManagerSettings>, IGroupIndexHolder, IWorkspaceHotKeys
{
    /// <summary>
    /// Localized caption, read from Strings once when the instance is built.
    /// </summary>
    private readonly string groupName;
    /// <summary>
    /// Array.Empty returns one cached zero-length array, so no instance allocates its own and
    /// nothing can ever be stored in it.
    /// </summary>
    private readonly int[] sharedGroupIndexes;

    /// <summary>
    /// The workspace-wide keys share no group index with the panels' keys.
    /// </summary>
    public GlobalHotKeysSettings(SettingsGroup settingsGroup)
        : base(settingsGroup)
    {
        groupName = Strings.GlobalHotKeys;
        sharedGroupIndexes = Array.Empty<int>();
    }

    /// <summary>
    /// With ResourceType set to Strings, Name, Description and GroupName are resource keys looked
    /// up on Strings rather than literal text. The shared GroupName places these six opening
    /// entries together.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ChartMenu),
        Description = nameof(Strings.ChartMenuDescription), GroupName = nameof(Strings.OpeningModules))]
    public HotKeyData OpenChart
    {
        // Passing nameof keeps the name handed to the base in step with the property, so renaming
        // the property also changes the name the base receives.
        get => GetHotKey(nameof(OpenChart));
        set => SetHotKey(value, nameof(OpenChart));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SmartDOMMenu),
        Description = nameof(Strings.SmartDOMBasicDescription), GroupName = nameof(Strings.OpeningModules))]
    public HotKeyData OpenSmartDOM
    {
        get => GetHotKey(nameof(OpenSmartDOM));
        set => SetHotKey(value, nameof(OpenSmartDOM));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SmartTapeMenu),
        Description = nameof(Strings.SmartTapeMenuDescription), GroupName = nameof(Strings.OpeningModules))]
    public HotKeyData OpenSmartTape
    {
        get => GetHotKey(nameof(OpenSmartTape));
        set => SetHotKey(value, nameof(OpenSmartTape));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BidAskTape),
        Description = nameof(Strings.BidAskTapeMenuDescription), GroupName = nameof(Strings.OpeningModules))]
    public HotKeyData OpenBidAsk
    {
        get => GetHotKey(nameof(OpenBidAsk));
        set => SetHotKey(value, nameof(OpenBidAsk));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AllPricesMenu),
        Description = nameof(Strings.AllPricesMenuDescription), GroupName = nameof(Strings.OpeningModules))]
    public HotKeyData OpenAllPrices
    {
        get => GetHotKey(nameof(OpenAllPrices));
        set => SetHotKey(value, nameof(OpenAllPrices));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Watchlist),
        Description = nameof(Strings.WatchlistMenuDescription), GroupName = nameof(Strings.OpeningModules))]
    public HotKeyData OpenWatchlist
    {
        get => GetHotKey(nameof(OpenWatchlist));
        set => SetHotKey(value, nameof(OpenWatchlist));
    }

    /// <summary>
    /// The replay entries carry no Description, so only a caption and group are supplied for them.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DisableEnableMarketReplay),
        GroupName = nameof(Strings.Replay))]
    public HotKeyData DisableEnableMarketReplay
    {
        get => GetHotKey(nameof(DisableEnableMarketReplay));
        set => SetHotKey(value, nameof(DisableEnableMarketReplay));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PlayPauseMarketReplay),
        GroupName = nameof(Strings.Replay))]
    public HotKeyData PlayPauseMarketReplay
    {
        get => GetHotKey(nameof(PlayPauseMarketReplay));
        set => SetHotKey(value, nameof(PlayPauseMarketReplay));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.UpSpeedMarketReplay),
        GroupName = nameof(Strings.Replay))]
    public HotKeyData UpSpeedMarketReplay
    {
        get => GetHotKey(nameof(UpSpeedMarketReplay));
        set => SetHotKey(value, nameof(UpSpeedMarketReplay));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DownSpeedMarketReplay),
        GroupName = nameof(Strings.Replay))]
    public HotKeyData DownSpeedMarketReplay
    {
        get => GetHotKey(nameof(DownSpeedMarketReplay));
        set => SetHotKey(value, nameof(DownSpeedMarketReplay));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.StopMarketReplay),
        GroupName = nameof(Strings.Replay))]
    public HotKeyData StopMarketReplay
    {
        get => GetHotKey(nameof(StopMarketReplay));
        set => SetHotKey(value, nameof(StopMarketReplay));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.NextLayout),
        GroupName = nameof(Strings.LayoutsMenu))]
    public HotKeyData NextLayout
    {
        get => GetHotKey(nameof(NextLayout));
        set => SetHotKey(value, nameof(NextLayout));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PreviousLayout),
        GroupName = nameof(Strings.LayoutsMenu))]
    public HotKeyData PreviousLayout
    {
        get => GetHotKey(nameof(PreviousLayout));
        set => SetHotKey(value, nameof(PreviousLayout));
    }

    /// <summary>
    /// The property name says Disable while the caption comes from the DisableEnable resource. The
    /// caption key and the name passed to the base are independent, so either can change without
    /// the other.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DisableEnableAlertSound),
        GroupName = nameof(Strings.Alerts))]
    public HotKeyData DisableAlertSound
    {
        get => GetHotKey(nameof(DisableAlertSound));
        set => SetHotKey(value, nameof(DisableAlertSound));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DisableEnableAlertNotification),
        GroupName = nameof(Strings.Alerts))]
    public HotKeyData DisableAlertNotification
    {
        get => GetHotKey(nameof(DisableAlertNotification));
        set => SetHotKey(value, nameof(DisableAlertNotification));
    }

    /// <summary>
    /// Returns the caption fixed at construction. Browsable(false) keeps this value out of the
    /// editable hot key list.
    /// </summary>
    [Browsable(false)]
    public override string GroupName => this.groupName;

    /// <summary>
    /// A constant key supplied to the base through this override; unlike GroupName it does not
    /// depend on the current resource text.
    /// </summary>
    protected override string GetSettingsKey() => "ManagerSettings";

    [Browsable(false)]
    public int[] SharedGroupIndexes => this.sharedGroupIndexes;

    /// <summary>
    /// Reads the resource on each call, whereas GroupName keeps the value read when the instance
    /// was built.
    /// </summary>
    public override string ToString() => Strings.GlobalHotKeys;
}
