/*
 * Exposes the four smart-tape alert filters of a SmartTapeAlertSettings model as annotated,
 * bindable properties and builds a model back from them. OnModelChanged copies every value of a
 * given settings object into the view-model through the property setters, and CreateItem creates a
 * fresh SmartTapeAlertSettings from whatever the properties hold at that moment. Each filter
 * repeats the same six values plus a full-row flag, told apart only by a numeric suffix. The
 * Display attributes sort all of them into four groups along one ascending Order sequence. Adding
 * a setting means changing the field, the property, OnModelChanged and CreateItem together.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;
using System.Windows.Media;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.SmartTape;
using BRARIVIA.Platform.ViewModels.SmartTape;

/// <summary>
/// The GuidAttribute fixes the value Type.GUID reports for this class, so changing or copying it
/// alters how any code that identifies types by GUID sees it. The class overrides the two
/// ItemFactoryBase members that load a model into it and build one out of it.
/// </summary>
[Guid("14F99BCA-CF30-4F47-B641-35C8C363A522")]
internal sealed class SmartTapeAlertSettingsViewModel : ItemFactoryBase<SmartTapeAlertSettings> {
    /// <summary>
    /// Filter 1 state. _liquidTradesColor backs CumTradesColor and _xEnableSoundLiquidTrades backs
    /// XEnableSoundCumTrades, so these field names do not match the properties they store.
    /// </summary>
    private SmartTapeAlertType _aFilterType;
    private decimal _filterMin;
    private decimal _filterMax;
    private Color _liquidTradesColor;
    private bool _xEnableSoundLiquidTrades;
    private string _zSoundFile;

    /// <summary>
    /// Filter 2 state, laid out like filter 1 with the same field-to-property naming mismatch.
    /// </summary>
    private SmartTapeAlertType _aFilterType2;
    private decimal _filterMin2;
    private decimal _filterMax2;
    private Color _liquidTradesColor2;
    private bool _xEnableSoundLiquidTrades2;
    private string _zSoundFile2;

    /// <summary>
    /// Filter 3 state, same layout as filter 1.
    /// </summary>
    private SmartTapeAlertType _aFilterType3;
    private decimal _filterMin3;
    private decimal _filterMax3;
    private Color _liquidTradesColor3;
    private bool _xEnableSoundLiquidTrades3;
    private string _zSoundFile3;

    /// <summary>
    /// Filter 4 state, same layout as filter 1.
    /// </summary>
    private SmartTapeAlertType _aFilterType4;
    private decimal _filterMin4;
    private decimal _filterMax4;
    private Color _liquidTradesColor4;
    private bool _xEnableSoundLiquidTrades4;
    private string _zSoundFile4;

    /// <summary>
    /// The full-row flags of all four filters are declared apart from their filters' other fields,
    /// and OnModelChanged also copies them after everything else.
    /// </summary>
    private bool _highlightFullRow;
    private bool _highlightFullRow2;
    private bool _highlightFullRow3;
    private bool _highlightFullRow4;

    /// <summary>
    /// Order values form one sequence across all four groups: 1 to 60 for filter 1, 65 to 80 for
    /// filter 2, 82 to 120 for filter 3 and 130 to 180 for filter 4. A new entry needs an Order
    /// between its neighbours to land in the intended place.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "FiltrationMode", GroupName = "TapeFilter1Category", Order = 1)]
    public SmartTapeAlertType AFilterType { get => _aFilterType; set => SetProperty(ref _aFilterType, value); }

    /// <summary>
    /// The Range bounds are doubles, with the int 0 converted to 0.0. Wherever these annotations
    /// are validated, the lower bound rejects negative volumes, and the upper bound sets no
    /// practical limit.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "MinVolume", GroupName = "TapeFilter1Category", Order = 20)]
    [Range(0, double.MaxValue)]
    public decimal MinFilter { get => _filterMin; set => SetProperty(ref _filterMin, value); }

    /// <summary>
    /// Carries the same annotations as MinFilter and is stored independently of it.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "MaxVolume", GroupName = "TapeFilter1Category", Order = 30)]
    [Range(0, double.MaxValue)]
    public decimal MaxFilter { get => _filterMax; set => SetProperty(ref _filterMax, value); }

    /// <summary>
    /// A System.Windows.Media.Color struct, so assigning it copies the colour value rather than
    /// sharing an object.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "SelectionBackGroundColor", GroupName = "TapeFilter1Category", Order = 40)]
    public Color CumTradesColor { get => _liquidTradesColor; set => SetProperty(ref _liquidTradesColor, value); }

    /// <summary>
    /// Order 45 slots this flag between the colour (40) and the sound switch (50), even though its
    /// field is declared after all the filters. The other filters fill the same slot with 78, 105
    /// and 165.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "HighLightFullRow", GroupName = "TapeFilter1Category", Order = 45)]
    public bool HighlightFullRow
    {
        get => _highlightFullRow;
        set => SetProperty(ref _highlightFullRow, value);
    }

    /// <summary>
    /// Pairs with ZSoundFile at Order 60. The flag and the path are copied separately in both
    /// directions, so either one can be set without the other.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "EnableSoundAlert", GroupName = "TapeFilter1Category", Order = 50)]
    public bool XEnableSoundCumTrades { get => _xEnableSoundLiquidTrades; set => SetProperty(ref _xEnableSoundLiquidTrades, value); }

    /// <summary>
    /// The path is kept exactly as given. A null path in the model passes unchanged through
    /// OnModelChanged and CreateItem.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "SoundFile", GroupName = "TapeFilter1Category", Order = 60)]
    public string ZSoundFile { get => _zSoundFile; set => SetProperty(ref _zSoundFile, value); }

    // Filter 2

    [Display(ResourceType = typeof(Strings), Name = "FiltrationMode", GroupName = "TapeFilter2Category", Order = 65)]
    public SmartTapeAlertType AFilterType2 { get => _aFilterType2; set => SetProperty(ref _aFilterType2, value); }

    /// <summary>
    /// Filter 2 volume bounds follow the same Range rule as MinFilter.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "MinVolume", GroupName = "TapeFilter2Category", Order = 70)]
    [Range(0, double.MaxValue)]
    public decimal MinFilter2 { get => _filterMin2; set => SetProperty(ref _filterMin2, value); }

    [Display(ResourceType = typeof(Strings), Name = "MaxVolume", GroupName = "TapeFilter2Category", Order = 75)]
    [Range(0, double.MaxValue)]
    public decimal MaxFilter2 { get => _filterMax2; set => SetProperty(ref _filterMax2, value); }

    /// <summary>
    /// The second filter's colour, held in _liquidTradesColor2.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "SelectionBackGroundColor", GroupName = "TapeFilter2Category", Order = 77)]
    public Color CumTradesColor2 { get => _liquidTradesColor2; set => SetProperty(ref _liquidTradesColor2, value); }

    /// <summary>
    /// Order 78 puts this between colour 77 and sound 79 within the filter 2 group.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "HighLightFullRow", GroupName = "TapeFilter2Category", Order = 78)]
    public bool HighlightFullRow2
    {
        get => _highlightFullRow2;
        set => SetProperty(ref _highlightFullRow2, value);
    }

    [Display(ResourceType = typeof(Strings), Name = "EnableSoundAlert", GroupName = "TapeFilter2Category", Order = 79)]
    public bool XEnableSoundCumTrades2 { get => _xEnableSoundLiquidTrades2; set => SetProperty(ref _xEnableSoundLiquidTrades2, value); }

    [Display(ResourceType = typeof(Strings), Name = "SoundFile", GroupName = "TapeFilter2Category", Order = 80)]
    public string ZSoundFile2 { get => _zSoundFile2; set => SetProperty(ref _zSoundFile2, value); }

    // Filter 3

    [Display(ResourceType = typeof(Strings), Name = "FiltrationMode", GroupName = "TapeFilter3Category", Order = 82)]
    public SmartTapeAlertType AFilterType3 { get => _aFilterType3; set => SetProperty(ref _aFilterType3, value); }

    /// <summary>
    /// Filter 3 volume bounds follow the same Range rule as MinFilter.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "MinVolume", GroupName = "TapeFilter3Category", Order = 85)]
    [Range(0, double.MaxValue)]
    public decimal MinFilter3 { get => _filterMin3; set => SetProperty(ref _filterMin3, value); }

    [Display(ResourceType = typeof(Strings), Name = "MaxVolume", GroupName = "TapeFilter3Category", Order = 90)]
    [Range(0, double.MaxValue)]
    public decimal MaxFilter3 { get => _filterMax3; set => SetProperty(ref _filterMax3, value); }

    [Display(ResourceType = typeof(Strings), Name = "SelectionBackGroundColor", GroupName = "TapeFilter3Category", Order = 100)]
    public Color CumTradesColor3 { get => _liquidTradesColor3; set => SetProperty(ref _liquidTradesColor3, value); }

    [Display(ResourceType = typeof(Strings), Name = "HighLightFullRow", GroupName = "TapeFilter3Category", Order = 105)]
    public bool HighlightFullRow3
    {
        get => _highlightFullRow3;
        set => SetProperty(ref _highlightFullRow3, value);
    }

    [Display(ResourceType = typeof(Strings), Name = "EnableSoundAlert", GroupName = "TapeFilter3Category", Order = 110)]
    public bool XEnableSoundCumTrades3 { get => _xEnableSoundLiquidTrades3; set => SetProperty(ref _xEnableSoundLiquidTrades3, value); }

    [Display(ResourceType = typeof(Strings), Name = "SoundFile", GroupName = "TapeFilter3Category", Order = 120)]
    public string ZSoundFile3 { get => _zSoundFile3; set => SetProperty(ref _zSoundFile3, value); }

    // Filter 4
    [Display(ResourceType = typeof(Strings), Name = "FiltrationMode", GroupName = "TapeFilter4Category", Order = 130)]
    public SmartTapeAlertType AFilterType4 { get => _aFilterType4; set => SetProperty(ref _aFilterType4, value); }

    /// <summary>
    /// Filter 4 volume bounds follow the same Range rule as MinFilter.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "MinVolume", GroupName = "TapeFilter4Category", Order = 140)]
    [Range(0, double.MaxValue)]
    public decimal MinFilter4 { get => _filterMin4; set => SetProperty(ref _filterMin4, value); }

    [Display(ResourceType = typeof(Strings), Name = "MaxVolume", GroupName = "TapeFilter4Category", Order = 150)]
    [Range(0, double.MaxValue)]
    public decimal MaxFilter4 { get => _filterMax4; set => SetProperty(ref _filterMax4, value); }

    [Display(ResourceType = typeof(Strings), Name = "SelectionBackGroundColor", GroupName = "TapeFilter4Category", Order = 160)]
    public Color CumTradesColor4 { get => _liquidTradesColor4; set => SetProperty(ref _liquidTradesColor4, value); }

    /// <summary>
    /// Order 165 puts this between colour 160 and sound 170 within the filter 4 group.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "HighLightFullRow", GroupName = "TapeFilter4Category", Order = 165)]
    public bool HighlightFullRow4
    {
        get => _highlightFullRow4;
        set => SetProperty(ref _highlightFullRow4, value);
    }

    [Display(ResourceType = typeof(Strings), Name = "EnableSoundAlert", GroupName = "TapeFilter4Category", Order = 170)]
    public bool XEnableSoundCumTrades4 { get => _xEnableSoundLiquidTrades4; set => SetProperty(ref _xEnableSoundLiquidTrades4, value); }

    [Display(ResourceType = typeof(Strings), Name = "SoundFile", GroupName = "TapeFilter4Category", Order = 180)]
    public string ZSoundFile4 { get => _zSoundFile4; set => SetProperty(ref _zSoundFile4, value); }

    /// <summary>
    /// Assigns through the public setters rather than the fields, so every loaded value passes
    /// through SetProperty just as a user edit would. A null settings throws NullReferenceException
    /// at the first read, before any property has changed.
    /// </summary>
    protected override void OnModelChanged(SmartTapeAlertSettings settings) {
        // None of the setters shown reads another property, so the order of these assignments does
        // not change the resulting values.
        AFilterType = settings.AFilterType;
        MinFilter = settings.MinFilter;
        MaxFilter = settings.MaxFilter;
        CumTradesColor = settings.CumTradesColor;

        XEnableSoundCumTrades = settings.XEnableSoundCumTrades;
        ZSoundFile = settings.ZSoundFile;

        AFilterType2 = settings.AFilterType2;
        MinFilter2 = settings.MinFilter2;
        MaxFilter2 = settings.MaxFilter2;
        CumTradesColor2 = settings.CumTradesColor2;
        XEnableSoundCumTrades2 = settings.XEnableSoundCumTrades2;
        ZSoundFile2 = settings.ZSoundFile2;

        AFilterType3 = settings.AFilterType3;
        MinFilter3 = settings.MinFilter3;
        MaxFilter3 = settings.MaxFilter3;
        CumTradesColor3 = settings.CumTradesColor3;
        XEnableSoundCumTrades3 = settings.XEnableSoundCumTrades3;
        ZSoundFile3 = settings.ZSoundFile3;

        AFilterType4 = settings.AFilterType4;
        MinFilter4 = settings.MinFilter4;
        MaxFilter4 = settings.MaxFilter4;
        CumTradesColor4 = settings.CumTradesColor4;
        XEnableSoundCumTrades4 = settings.XEnableSoundCumTrades4;
        ZSoundFile4 = settings.ZSoundFile4;

        // The full-row flags are copied last, after all four filters' other values.
        HighlightFullRow = settings.HighlightFullRow;
        HighlightFullRow2 = settings.HighlightFullRow2;
        HighlightFullRow3 = settings.HighlightFullRow3;
        HighlightFullRow4 = settings.HighlightFullRow4;
    }

    /// <summary>
    /// Creates a new settings object on every call from the current property values, so later edits
    /// do not alter items already returned. This method and OnModelChanged both cover the same 28
    /// properties: six per filter across four filters, plus four full-row flags. A property added
    /// to only one of them is dropped on the way into or out of the view-model.
    /// </summary>
    public override SmartTapeAlertSettings CreateItem() =>
        new() {
            AFilterType = AFilterType,
            MinFilter = MinFilter,
            MaxFilter = MaxFilter,
            CumTradesColor = CumTradesColor,
            XEnableSoundCumTrades = XEnableSoundCumTrades,
            ZSoundFile = ZSoundFile,

            AFilterType2 = AFilterType2,
            MinFilter2 = MinFilter2,
            MaxFilter2 = MaxFilter2,
            CumTradesColor2 = CumTradesColor2,
            XEnableSoundCumTrades2 = XEnableSoundCumTrades2,
            ZSoundFile2 = ZSoundFile2,

            AFilterType3 = AFilterType3,
            MinFilter3 = MinFilter3,
            MaxFilter3 = MaxFilter3,
            CumTradesColor3 = CumTradesColor3,
            XEnableSoundCumTrades3 = XEnableSoundCumTrades3,
            ZSoundFile3 = ZSoundFile3,

            AFilterType4 = AFilterType4,
            MinFilter4 = MinFilter4,
            MaxFilter4 = MaxFilter4,
            CumTradesColor4 = CumTradesColor4,
            XEnableSoundCumTrades4 = XEnableSoundCumTrades4,
            ZSoundFile4 = ZSoundFile4,

            HighlightFullRow = HighlightFullRow,
            HighlightFullRow2 = HighlightFullRow2,
            HighlightFullRow3 = HighlightFullRow3,
            HighlightFullRow4 = HighlightFullRow4
        };
}
