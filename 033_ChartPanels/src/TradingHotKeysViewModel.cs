/*
 * Exposes each trading hot key as its own property so a settings editor can show and change it.
 * Each property reads and writes its binding through GetHotKey and SetHotKey under its own
 * property name. Renaming a property therefore changes the key its stored binding is found under.
 * Display attributes supply a localized caption, a group (Common, Orders or Positions) and a sort
 * order for every entry.
 */
#nullable enable

using System;
using System.ComponentModel.DataAnnotations;

using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.HotKeys;

internal sealed class TradingHotKeysViewModel : HotKeysViewModelBase<TradingHotKeysManagerSettings>, IHotKeyService, System.ComponentModel.INotifyPropertyChanged, IGroupIndexHolder
{
    public TradingHotKeysViewModel(Utils.Common.Settings.SettingsGroup settingsGroup)
        : base(settingsGroup)
    {
    }

    /// <summary>
    /// Order values rise across all three groups, mostly in steps of five. For example, a key
    /// placed between BuyMarket (10) and SellMarket (15) could take 12 without renumbering the
    /// others.
    /// </summary>
    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.LockTrading), GroupName = nameof (Strings.Common), Order = 1)]
    public HotKeyData LockTrading { get => GetHotKey(nameof (LockTrading)); set => SetHotKey(value, nameof (LockTrading)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.BuyMarket), GroupName = nameof (Strings.Orders), Order = 10)]
    public HotKeyData BuyMarket { get => GetHotKey(nameof (BuyMarket)); set => SetHotKey(value, nameof (BuyMarket)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.SellMarket), GroupName = nameof (Strings.Orders), Order = 15)]
    public HotKeyData SellMarket { get => GetHotKey(nameof (SellMarket)); set => SetHotKey(value, nameof (SellMarket)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.BuyAsk), GroupName = nameof (Strings.Orders), Order = 20)]
    public HotKeyData BuyAsk { get => GetHotKey(nameof (BuyAsk)); set => SetHotKey(value, nameof (BuyAsk)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.BuyBid), GroupName = nameof (Strings.Orders), Order = 25)]
    public HotKeyData BuyBid { get => GetHotKey(nameof (BuyBid)); set => SetHotKey(value, nameof (BuyBid)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.SellAsk), GroupName = nameof (Strings.Orders), Order = 30)]
    public HotKeyData SellAsk { get => GetHotKey(nameof (SellAsk)); set => SetHotKey(value, nameof (SellAsk)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.SellBid), GroupName = nameof (Strings.Orders), Order = 35)]
    public HotKeyData SellBid { get => GetHotKey(nameof (SellBid)); set => SetHotKey(value, nameof (SellBid)); }

    /// <summary>
    /// At 37, CancelAll sits between SellBid (35) and CancelLimitOrders (40). This breaks the step
    /// of five but keeps it ahead of the narrower cancel commands.
    /// </summary>
    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.CancelAll), GroupName = nameof (Strings.Orders), Order = 37)]
    public HotKeyData CancelAll { get => GetHotKey(nameof (CancelAll)); set => SetHotKey(value, nameof (CancelAll)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.CancelLimitOrders), GroupName = nameof (Strings.Orders), Order = 40)]
    public HotKeyData CancelLimitOrders { get => GetHotKey(nameof (CancelLimitOrders)); set => SetHotKey(value, nameof (CancelLimitOrders)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.CancelStopOrders), GroupName = nameof (Strings.Orders), Order = 45)]
    public HotKeyData CancelStopOrders { get => GetHotKey(nameof (CancelStopOrders)); set => SetHotKey(value, nameof (CancelStopOrders)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.CancelAsks), GroupName = nameof (Strings.Orders), Order = 50)]
    public HotKeyData CancelAsks { get => GetHotKey(nameof (CancelAsks)); set => SetHotKey(value, nameof (CancelAsks)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.CancelBids), GroupName = nameof (Strings.Orders), Order = 55)]
    public HotKeyData CancelBids { get => GetHotKey(nameof (CancelBids)); set => SetHotKey(value, nameof (CancelBids)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.ClosePosition), GroupName = nameof (Strings.Positions), Order = 60)]
    public HotKeyData ClosePosition { get => GetHotKey(nameof (ClosePosition)); set => SetHotKey(value, nameof (ClosePosition)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.Reverse), GroupName = nameof (Strings.Positions), Order = 65)]
    public HotKeyData Reverse { get => GetHotKey(nameof (Reverse)); set => SetHotKey(value, nameof (Reverse)); }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.ChangeMarginType), GroupName = nameof (Strings.Positions), Order = 70)]
    public HotKeyData ChangeMarginType { get => GetHotKey(nameof (ChangeMarginType)); set => SetHotKey(value, nameof (ChangeMarginType)); }

    /// <summary>
    /// Browsable(false) keeps this inherited property out of property-grid style editors, so it is
    /// not listed beside the hot keys.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public override string GroupName => Strings.Modules;

    /// <summary>
    /// nameof yields the literal member name rather than the localized text, so the settings key
    /// stays the same whatever UI language is active.
    /// </summary>
    protected override string GetSettingsKey()
    {
        return nameof (Strings._Trading);
    }

    /// <summary>
    /// Unlike the settings key, this display text follows the current localization.
    /// </summary>
    public override string ToString()
    {
        return Strings.Trading;
    }

    /// <summary>
    /// An explicit implementation backed by a one-element array whose slot starts at zero. The
    /// property has no setter, but callers can still write that element, and each read returns the
    /// same array instance.
    /// </summary>
    int[] IGroupIndexHolder.SharedGroupIndexes { get; } = new int[1];
}
