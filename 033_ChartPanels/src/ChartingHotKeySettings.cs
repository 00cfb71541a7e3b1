/*
 * Exposes the chart module's hot-key bindings as a settings view model. Each public HotKeyData
 * property reads and writes one binding by passing the inherited GetHotKey or SetHotKey a key that
 * EmbeddedStringLoader returns for a fixed numeric id. The Display attributes give every binding a
 * localized label, a localized section and a sort order. An editor built on DataAnnotations can
 * therefore lay them out as Common, Trading, drawing objects, chart mode and volume selection. The
 * constructor's settings group goes straight to the base class, and the overrides at the end
 * supply the page title, the parent group name and the settings key the base asks for.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.HotKeys;

/// <summary>
/// All storage and change handling for the bindings comes from HotKeysViewModelBase closed over
/// ChartingHotKeysManagerSettings; this class only names the bindings, labels them and supplies
/// keys.
/// </summary>
internal sealed class ChartingHotKeySettings : HotKeysViewModelBase<ChartingHotKeysManagerSettings>, IHotKeys, IVolumeHotKeys, INotifyPropertyChanged, IGroupIndexHolder
{
    /// <summary>
    /// Adds no setup of its own: the settings group is forwarded unchanged, so where bindings are
    /// loaded from and saved to is decided by the base class.
    /// </summary>
    public ChartingHotKeySettings(Utils.Common.Settings.SettingsGroup settingsGroup)
        : base(settingsGroup)
    {
    }

    /// <summary>
    /// With ResourceType set, Name and GroupName are the names of static properties on Strings
    /// rather than literal text, so DisplayAttribute resolves them at run time in the current UI
    /// culture. Using nameof makes a renamed or removed resource entry a compile error instead of a
    /// blank label. Order 0 puts this first among the Common entries.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Indicators), GroupName = nameof(Strings.Common), Order = 0)]
    public HotKeyData Indicators
    {
        // The getter and setter must pass the same lookup id; if only one were changed, a value
        // written through the setter would be stored under a key the getter never reads, and the
        // editor would show the old binding.
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805356400));
        // SetHotKey takes the new value first and the key second, the reverse of reading where
        // only the key is passed.
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805356400));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Properties), GroupName = nameof(Strings.Common), Order = 1)]
    public HotKeyData Properties
    {
        // Follows the same pattern as every binding here: one lookup id shared by get and set,
        // with a label and section taken from Strings.
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805376150));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805376150));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PageUp), GroupName = nameof(Strings.Common), Order = 2)]
    public HotKeyData PageUp
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369496));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369496));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PageDown), GroupName = nameof(Strings.Common), Order = 3)]
    public HotKeyData PageDown
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369701));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369701));
    }
    
    /// <summary>
    /// The label comes from Strings.FullscreenMode, not from the property name, so renaming the
    /// property changes neither the displayed text nor the key that is looked up.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FullscreenMode), GroupName = nameof(Strings.Common), Order = 4)]
    public HotKeyData Fullscreen
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369716));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369716));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MagnifierMode), GroupName = nameof(Strings.Common), Order = 5)]
    public HotKeyData ClusterZoomMode
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369688));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369688));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ResetLayout), GroupName = nameof(Strings.Common), Order = 6)]
    public HotKeyData ResetLayout
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369650));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369650));
    }
    
    /// <summary>
    /// Order values jump between sections (Common 0 to 6, Trading 25 and 26, drawing objects 36 to
    /// 74, mode 80 to 86, volumes 90). A consumer that sorts by Order only compares them, so a new
    /// entry can take any unused value between its neighbours without renumbering the rest.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TradingChart), GroupName = nameof(Strings.Trading), Order = 25)]
    public HotKeyData TradingChart
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369669));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369669));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ChartTrades), GroupName = nameof(Strings.Trading), Order = 26)]
    public HotKeyData ChartTrader
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805375827));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805375827));
    }
    
    /// <summary>
    /// Opens the drawing-objects section, whose Order values run without gaps from 36 to 74, so
    /// adding an entry in the middle means shifting the numbers of every later entry in this
    /// section.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.GlobalHorLine), GroupName = nameof(Strings.DrawingObjects), Order = 36)]
    public HotKeyData AddGlobalHorLine
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371314));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371314));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TrendLine), GroupName = nameof(Strings.DrawingObjects), Order = 37)]
    public HotKeyData AddTrendLine
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371269));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371269));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AddAngle), GroupName = nameof(Strings.DrawingObjects), Order = 38)]
    public HotKeyData AddAngle
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369790));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369790));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.VerticalLine), GroupName = nameof(Strings.DrawingObjects), Order = 39)]
    public HotKeyData AddVerticalLine
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371352));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371352));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.HorizontalLine), GroupName = nameof(Strings.DrawingObjects), Order = 40)]
    public HotKeyData AddHorizontalLine
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371328));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371328));
    }
    
    /// <summary>
    /// The label resource is FibonacciRetracements while the property is AddFibonacci; the
    /// extensions and fans variants that follow use their own ids, so each gets an independent
    /// binding.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FibonacciRetracements), GroupName = nameof(Strings.DrawingObjects), Order = 41)]
    public HotKeyData AddFibonacci
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371373));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371373));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FibonacciExtensions), GroupName = nameof(Strings.DrawingObjects), Order = 42)]
    public HotKeyData AddFibonacciExtensions
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369737));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369737));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AddFiboFans), GroupName = nameof(Strings.DrawingObjects), Order = 43)]
    public HotKeyData AddFiboFans
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369962));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369962));
    }
    
    /// <summary>
    /// The long-position and short-position tools (Order 44 and 45) are separate bindings with
    /// different ids, so assigning the same key combination to both is not prevented by anything in
    /// this class.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AddDrawingLongPosition), GroupName = nameof(Strings.DrawingObjects), Order = 44)]
    public HotKeyData AddDrawingLongPosition
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369976));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369976));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AddDrawingShortPosition), GroupName = nameof(Strings.DrawingObjects), Order = 45)]
    public HotKeyData AddDrawingShortPosition
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369941));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369941));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Ruler), GroupName = nameof(Strings.DrawingObjects), Order = 46)]
    public HotKeyData AddRuler
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371362));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371362));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Triangle), GroupName = nameof(Strings.DrawingObjects), Order = 47)]
    public HotKeyData AddTriangle
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371148));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371148));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Rectangle), GroupName = nameof(Strings.DrawingObjects), Order = 48)]
    public HotKeyData AddRectangle
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371193));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371193));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MarketProfile), GroupName = nameof(Strings.DrawingObjects), Order = 49)]
    public HotKeyData AddMarketProfile
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371210));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371210));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FixedMarketProfile), GroupName = nameof(Strings.DrawingObjects), Order = 50)]
    public HotKeyData AddFixedMarketProfile
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371229));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371229));
    }
    
    /// <summary>
    /// The label resource is TextTxt; like DotTxt, DiamondTxt and SquareTxt further down, the
    /// resource name carries a suffix the property name does not.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextTxt), GroupName = nameof(Strings.DrawingObjects), Order = 51)]
    public HotKeyData AddText
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805371288));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805371288));
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Label), GroupName = nameof(Strings.DrawingObjects), Order = 52)]
    public HotKeyData AddLabel
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369450));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369450));
    }
        
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.RightPriceLabel), GroupName = nameof(Strings.DrawingObjects), Order = 53)]
    public HotKeyData AddRightLabel
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369461));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369461));
    }
        
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LeftPriceLabel), GroupName = nameof(Strings.DrawingObjects), Order = 54)]
    public HotKeyData AddLeftLabel
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369417));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369417));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DotTxt), GroupName = nameof(Strings.DrawingObjects), Order = 55)]
    public HotKeyData AddDot
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369436));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369436));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DiamondTxt), GroupName = nameof(Strings.DrawingObjects), Order = 56)]
    public HotKeyData AddDiamond
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369385));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369385));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SquareTxt), GroupName = nameof(Strings.DrawingObjects), Order = 57)]
    public HotKeyData AddSquare
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369406));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369406));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.UpArrow), GroupName = nameof(Strings.DrawingObjects), Order = 58)]
    public HotKeyData AddUpArrow
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369358));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369358));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DownArrow), GroupName = nameof(Strings.DrawingObjects), Order = 59)]
    public HotKeyData AddDownArrow
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369375));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369375));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Ellipse), GroupName = nameof(Strings.DrawingObjects), Order = 60)]
    public HotKeyData AddEllipse
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369911));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369911));
    }
    
    /// <summary>
    /// HighlightX and HighlightY are two separate bindings with consecutive Order values 61 and 62,
    /// so they appear next to each other in the section.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.HighlightX), GroupName = nameof(Strings.DrawingObjects), Order = 61)]
    public HotKeyData AddHighlightX
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369860));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369860));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.HighlightY), GroupName = nameof(Strings.DrawingObjects), Order = 62)]
    public HotKeyData AddHighlightY
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369880));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369880));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PriceChannel), GroupName = nameof(Strings.DrawingObjects), Order = 63)]
    public HotKeyData AddPriceChannel
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805370092));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805370092));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.HorizontalRay), GroupName = nameof(Strings.DrawingObjects), Order = 64)]
    public HotKeyData AddHorizontalRay
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805370054));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805370054));
    }
    
    /// <summary>
    /// From here to Order 71 the section holds editing commands (delete, copy, paste, select, undo)
    /// rather than tools that add an object, but they share the DrawingObjects section and
    /// numbering.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DeleteSelected), GroupName = nameof(Strings.DrawingObjects), Order = 65)]
    public HotKeyData DelSelected
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369586));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369586));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DeleteAll), GroupName = nameof(Strings.DrawingObjects), Order = 66)]
    public HotKeyData DeleteAll
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369536));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369536));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CopyAll), GroupName = nameof(Strings.DrawingObjects), Order = 67)]
    public HotKeyData CopyAll
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369504));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369504));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CopySelected), GroupName = nameof(Strings.DrawingObjects), Order = 68)]
    public HotKeyData CopySelected
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369522));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369522));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Paste), GroupName = nameof(Strings.DrawingObjects), Order = 69)]
    public HotKeyData Paste
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369473));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369473));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SelectAll), GroupName = nameof(Strings.DrawingObjects), Order = 70)]
    public HotKeyData SelectAll
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369552));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369552));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Undo), GroupName = nameof(Strings.DrawingObjects), Order = 71)]
    public HotKeyData Undo
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369485));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369485));
    }
    
    /// <summary>
    /// The label resource is HideAll and the next one LockAll, while the properties spell out
    /// DrawingObjects; the displayed text depends only on the resource.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.HideAll), GroupName = nameof(Strings.DrawingObjects), Order = 72)]
    public HotKeyData HideAllDrawingObjects
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805375939));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805375939));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LockAll), GroupName = nameof(Strings.DrawingObjects), Order = 73)]
    public HotKeyData LockAllDrawingObjects
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805375967));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805375967));
    }
    
    /// <summary>
    /// Last entry of the drawing-objects section at Order 74; the mode section starts at 80.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ObjectList), GroupName = nameof(Strings.DrawingObjects), Order = 74)]
    public HotKeyData ObjectList
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805370073));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805370073));
    }
    

    /// <summary>
    /// Opens the chart-mode section (Order 80 to 86), one binding per display style from bars
    /// through hidden.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Bars), GroupName = nameof(Strings.Mode), Order = 80)]
    public HotKeyData BarsType
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805375845));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805375845));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Candles), GroupName = nameof(Strings.Mode), Order = 81)]
    public HotKeyData CandlesType
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369600));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369600));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Transparentcandles), GroupName = nameof(Strings.Mode), Order = 82)]
    public HotKeyData TransparentCandlesType
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369622));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369622));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LineChart), GroupName = nameof(Strings.Mode), Order = 83)]
    public HotKeyData LineChartType
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369843));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369843));
    }
    
    /// <summary>
    /// The Clusters mode binding is separate from ClusterZoomMode in the Common section; they use
    /// different ids and different labels.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Clusters), GroupName = nameof(Strings.Mode), Order = 84)]
    public HotKeyData ClustersType
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369799));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369799));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Mountain), GroupName = nameof(Strings.Mode), Order = 85)]
    public HotKeyData MountainType
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369818));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369818));
    }
    
    /// <summary>
    /// Last mode entry at Order 86, followed by the volume section.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Hidden), GroupName = nameof(Strings.Mode), Order = 86)]
    public HotKeyData HiddenType
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805369769));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805369769));
    }

    
    /// <summary>
    /// All five volume entries share Order 90, so Order does not rank them against each other.
    /// Their relative placement is left to the consuming editor's handling of equal values.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Volume1), GroupName = nameof(Strings.VolumesSelector), Order = 90)]
    public HotKeyData Volume1
    {
        // Each volume slot has its own id, so binding Volume1 has no effect on Volume2 through
        // Volume5.
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805330335));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805330335));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Volume2), GroupName = nameof(Strings.VolumesSelector), Order = 90)]
    public HotKeyData Volume2
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805328489));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805328489));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Volume3), GroupName = nameof(Strings.VolumesSelector), Order = 90)]
    public HotKeyData Volume3
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805328507));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805328507));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Volume4), GroupName = nameof(Strings.VolumesSelector), Order = 90)]
    public HotKeyData Volume4
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805328453));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805328453));
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Volume5), GroupName = nameof(Strings.VolumesSelector), Order = 90)]
    public HotKeyData Volume5
    {
        get => GetHotKey(EmbeddedStringLoader.Lookup(1805328471));
        set => SetHotKey(value, EmbeddedStringLoader.Lookup(1805328471));
    }
    
    /// <summary>
    /// Returns the localized page title. The resource is read on each call, so a culture change is
    /// reflected the next time an editor lists this object by its string form.
    /// </summary>
    public override string ToString() => Strings.ChartingHotKeys;
    
    /// <summary>
    /// Browsable(false) keeps this override out of property grids that honour BrowsableAttribute,
    /// so it names the parent group without showing up as an editable row next to the bindings.
    /// </summary>
    [Browsable(false)]
    public override string GroupName => Strings.Modules;

    /// <summary>
    /// Supplies the key the base class requests through this override; like the per-binding keys,
    /// it is fetched from EmbeddedStringLoader by a fixed id on each call.
    /// </summary>
    protected override string GetSettingsKey() => EmbeddedStringLoader.Lookup(1805370030);

    /// <summary>
    /// Implemented explicitly, so SharedGroupIndexes is reachable only through an IGroupIndexHolder
    /// reference and does not appear among the public properties an editor would list.
    /// </summary>
    int[] IGroupIndexHolder.SharedGroupIndexes => _sharedGroupIndexes;
    private readonly int[] _sharedGroupIndexes;
}
