/*
 * View model that edits smart tape filter settings. OnModelChanged copies a settings object into
 * its properties, and CreateItem builds a new settings object from them, so values round-trip
 * between the two. Each property writes through SetProperty, and its attributes give the localized
 * label, the group it appears under and the allowed range.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;
using BRARIVIA.Platform.Settings.SmartTape;

[DisplayName("Filters")]
[Guid("B1BA4137-5F3A-4982-9797-C252365E54D0")]
internal sealed class SmartTapeFiltersViewModel : ItemFactoryBase<SmartTapeFiltersSettings>
{
    private bool _showCumulativeTicks;
    private decimal _maxFilter;
    private decimal _minFilter;
    private decimal _maxPrintFilter;
    private decimal _minPrintFilter;
    private decimal _minAsk;
    private decimal _minBid;

    /// <summary>
    /// Names are keys in the Strings resource table; the group keeps this toggle apart from the
    /// volume filters below.
    /// </summary>
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "ShowCumulativeTicks", GroupName = "TapeMode", Description = "ShowCumulativeValuesDescription")]
    public bool ShowCumulativeTicks
    {
        get => _showCumulativeTicks;
        set => SetProperty(ref _showCumulativeTicks, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "MaxVolume", GroupName = "CumulativeTradesFiltersCategory")]
    [Range(0.0, double.MaxValue)]
    public decimal MaxFilter
    {
        get => _maxFilter;
        set => SetProperty(ref _maxFilter, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "MinVolume", GroupName = "CumulativeTradesFiltersCategory")]
    [Range(0.0, double.MaxValue)]
    public decimal MinFilter
    {
        get => _minFilter;
        set => SetProperty(ref _minFilter, value);
    }

    /// <summary>
    /// Uses the same labels as MaxFilter and MinFilter and differs only by group: these apply to
    /// separated trades, those to cumulative ones.
    /// </summary>
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "MaxVolume", GroupName = "SeparatedTradesFiltersCategory")]
    [Range(0.0, double.MaxValue)]
    public decimal MaxPrintFilter
    {
        get => _maxPrintFilter;
        set => SetProperty(ref _maxPrintFilter, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "MinVolume", GroupName = "SeparatedTradesFiltersCategory")]
    [Range(0.0, double.MaxValue)]
    public decimal MinPrintFilter
    {
        get => _minPrintFilter;
        set => SetProperty(ref _minPrintFilter, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "MinAsk", GroupName = "Level1Category")]
    [Range(0.0, double.MaxValue)]
    public decimal MinAsk
    {
        get => _minAsk;
        set => SetProperty(ref _minAsk, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "MinBid", GroupName = "Level1Category")]
    [Range(0.0, double.MaxValue)]
    public decimal MinBid
    {
        get => _minBid;
        set => SetProperty(ref _minBid, value);
    }

    protected override void OnModelChanged(SmartTapeFiltersSettings settings)
    {
        // Assigning through the properties rather than the fields sends each value through
        // SetProperty, as a user edit would.
        MaxFilter = settings.MaxFilter;
        MinFilter = settings.MinFilter;
        MaxPrintFilter = settings.MaxPrintFilter;
        MinPrintFilter = settings.MinPrintFilter;
        MinAsk = settings.MinAsk;
        MinBid = settings.MinBid;
        ShowCumulativeTicks = settings.ShowCumulativeTicks;
    }

    /// <summary>
    /// Returns a new settings object on each call, so later edits in the view model do not change
    /// an item that was already created.
    /// </summary>
    public override SmartTapeFiltersSettings CreateItem() => new SmartTapeFiltersSettings
    {
        MaxFilter = MaxFilter,
        MinFilter = MinFilter,
        MaxPrintFilter = MaxPrintFilter,
        MinPrintFilter = MinPrintFilter,
        MinAsk = MinAsk,
        MinBid = MinBid,
        ShowCumulativeTicks = ShowCumulativeTicks,
    };
}
