/*
 * Holds the colour, font and display options of a tape view as bindable properties. Setters clamp
 * some inputs and raise PropertyChanged through OnPropertyChanged. Most of them also fire
 * OnChangindRecalculatingProperty, so a listener can redo work that depends on the value. Two
 * SetSettings overloads copy state from a TapeColorSettings or from another instance.
 * DigitsAfterComma keeps VolumeFormat in step by rebuilding the format string on each set.
 */
namespace BRARIVIA.Platform.Settings.OldSettings.NewTape;

using System.ComponentModel;
using System.Collections.Generic;
using System;
using System.Windows.Media;
using global::Utils.Common;
using global::Utils.Common.Localization;
using Localization;
using OBVENO.Types;

/// <summary>
/// Instances are changed in place by SetSettings and by setters. Subscribers to both events must
/// cope with a burst of notifications when a whole set of values is copied at once.
/// </summary>
[LocalizedDisplayName(typeof(Strings), nameof(Strings.ColorSettings))]
public class WPFTapeColorSettings : INotifyPropertyChanged
{
    /// <summary>
    /// Fired after PropertyChanged by the setters whose changes need recalculation: the colours
    /// except SpeedColor and LevelOneColor, plus ShowDoi, PriceDigits, DigitsAfterComma,
    /// ShowMilliseconds, ShowLevelI and ShowCurrentLevelOne. Changes to the interval, the width,
    /// IshowBuySell and FontSize raise only PropertyChanged.
    /// </summary>
    public event Action OnChangindRecalculatingProperty;
    /// <summary>
    /// Copies values from a TapeColorSettings. Width, interval and speed colour go straight to
    /// their fields, so they raise no events and the interval's minimum of 1 is not applied. The
    /// rest go through setters, so each raises its own notifications, one property at a time.
    /// ShowDoi, ShowCurrentLevelOne, LevelOneColor and DigitsAfterComma keep their current values.
    /// </summary>
    public void SetSettings(TapeColorSettings settings)
    {
        if (settings == null)
        {
            throw new ArgumentNullException("settings");
        }
        _buySellWidth = settings.IbuySellWidth;
        _buySellInterval = settings.BuySellInterval;
        IshowBuySell = settings.IshowBuySell;
        _speedColor = settings.SpeedColor;
        PriceDigits = settings.PriceDigits;
        ShowMilliseconds = settings.ShowMilliseconds;
        ShowLevelI = settings.ShowLevelI;
        AboveAskBelowBid = settings.AboveAskBelowBid;
        BackGround = settings.BackGround;
        BackGround2 = settings.BackGround2;
        BuyColor = settings.BuyColor;
        SellColor = settings.SellColor;
        BetweenColor = settings.BetweenColor;
        FontSize = settings.FontSize;
        // Assigns the list reference, so both objects share one list afterwards and later edits
        // through either are seen by both.
        DisabledMarkets = settings.DisabledMarkets;
    }
    /// <summary>
    /// Does the same copy as the overload above, plus ShowDoi, ShowCurrentLevelOne and
    /// LevelOneColor. DigitsAfterComma and VolumeFormat are not copied and keep their current
    /// values.
    /// </summary>
    public void SetSettings(WPFTapeColorSettings settings)
    {
        if (settings == null)
        {
            throw new ArgumentNullException("settings");
        }
        _buySellWidth = settings.IbuySellWidth;
        _buySellInterval = settings.BuySellInterval;
        IshowBuySell = settings.IshowBuySell;
        _speedColor = settings.SpeedColor;
        PriceDigits = settings.PriceDigits;
        ShowMilliseconds = settings.ShowMilliseconds;
        ShowLevelI = settings.ShowLevelI;
        AboveAskBelowBid = settings.AboveAskBelowBid;
        BackGround = settings.BackGround;
        BackGround2 = settings.BackGround2;
        BuyColor = settings.BuyColor;
        SellColor = settings.SellColor;
        BetweenColor = settings.BetweenColor;
        FontSize = settings.FontSize;
        DisabledMarkets = settings.DisabledMarkets;
        ShowDoi = settings.ShowDoi;
        ShowCurrentLevelOne = settings.ShowCurrentLevelOne;
        LevelOneColor = settings.LevelOneColor;
    }
    [LocalizedCategory(typeof(Strings), nameof(Strings.BuySellIndicator))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.BuySellInterval))]
    [LocalizedDescription(typeof(Strings), nameof(Strings.InSeconds))]
    public int BuySellInterval
    {
        get { return _buySellInterval; }
        set
        {
            // Values below 1 become 1, e.g. 0 or -5 store 1, while 20 stays 20.
            _buySellInterval = Math.Max(1, value);
            OnPropertyChanged(nameof(BuySellInterval));
        }
    }
    public bool IshowBuySell
    {
        get { return _showBuySell; }
        set
        {
            _showBuySell = value;
            OnPropertyChanged(nameof(IshowBuySell));
        }
    }
    public int IbuySellWidth
    {
        get { return _buySellWidth; }
        set
        {
            _buySellWidth = value;
            OnPropertyChanged(nameof(IbuySellWidth));
        }
    }
    [LocalizedCategory(typeof(Strings), nameof(Strings.OpenInterest))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.ShowDoi))]
    public bool ShowDoi
    {
        get { return _showDoi; }
        set
        {
            _showDoi = value;
            OnPropertyChanged(nameof(ShowDoi));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }
    /// <summary>
    /// A public field rather than a property, so replacing or editing it raises neither event.
    /// </summary>
    public List<string> DisabledMarkets = new List<string>();

    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeColors))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.SpeedColor))]
    public Color SpeedColor
    {
        get { return _speedColor; }
        set
        {
            _speedColor = value;
            OnPropertyChanged(nameof(SpeedColor));
        }
    }
    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeColors))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.AboveAskandBelowBid))]
    public Color AboveAskBelowBid
    {
        get { return _aboveAskBelowBelowBidColor; }
        set
        {
            _aboveAskBelowBelowBidColor = value;
            OnPropertyChanged(nameof(AboveAskBelowBid));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }

    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeColors))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.BackGround))]
    public Color BackGround
    {
        get { return _backGroundColor; }
        set
        {
            _backGroundColor = value;
            OnPropertyChanged(nameof(BackGround));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }

    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeColors))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.AlternativeBackGroundColor))]
    public Color BackGround2
    {
        get { return _backGroundColor2; }
        set
        {
            _backGroundColor2 = value;
            OnPropertyChanged(nameof(BackGround2));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }

    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeColors))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.BuyColor))]
    public Color BuyColor
    {
        get { return _buyColor; }
        set
        {
            _buyColor = value;
            OnPropertyChanged(nameof(BuyColor));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }

    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeColors))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.SellColor))]
    public Color SellColor
    {
        get { return _sellColor; }
        set
        {
            _sellColor = value;
            OnPropertyChanged(nameof(SellColor));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }

    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeColors))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.Betweencolor))]
    public Color BetweenColor
    {
        get { return _betweenColor; }
        set
        {
            _betweenColor = value;
            OnPropertyChanged(nameof(BetweenColor));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }

    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeFont))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.FontSize))]
    public double FontSize
    {
        get { return _fontSize; }
        set
        {
            // Values of 9 or less are ignored and raise no event. Larger ones are capped at 30,
            // e.g. 9 leaves the size unchanged, 12.5 stores 12.5, and 40 stores 30.
            if (value > 9)
            {
                _fontSize = Math.Min(value, 30);
                OnPropertyChanged(nameof(FontSize));
            }
        }
    }

    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeOtherParameters))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.PriceDigits))]
    public int PriceDigits
    {
        get { return _priceDigits; }
        set
        {
            // Negative input stores 0, e.g. -2 becomes 0.
            _priceDigits = Math.Max(0, value);
            OnPropertyChanged(nameof(PriceDigits));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }

    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeOtherParameters))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.DigitsAfterComma))]
    [LocalizedDescription(typeof(Strings), nameof(Strings.DigitsAfterComma))]
    [CryptoParameter]
    public int DigitsAfterComma
    {
        get { return _digitsAfterComma; }
        set
        {
            // Builds a composite format with thousands separators and exactly that many fixed
            // decimals. For example, 3 gives "{0:#,##0.000}", and 0 or any negative value gives
            // "{0:#,##0}".
            _digitsAfterComma = Math.Max(0, value);
            var format = "{0:#,##0";
            if (_digitsAfterComma > 0)
            {
                format += ".";
                for (var i = 0; i < _digitsAfterComma; i++)
                {
                    format += "0";
                }
            }
            format += "}";

            // VolumeFormat is updated before the notifications, so handlers of either event
            // already see the new format.
            VolumeFormat = format;

            OnPropertyChanged(nameof(DigitsAfterComma));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }
    /// <summary>
    /// The default matches the initial DigitsAfterComma of 2. Because it is a public field, it can
    /// be overwritten directly without changing DigitsAfterComma or raising any event.
    /// </summary>
    public string VolumeFormat = "{0:#,##0.00}";

    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeOtherParameters))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.ShowMilliseconds))]
    public bool ShowMilliseconds
    {
        get { return _showmillisecinds; }
        set
        {
            _showmillisecinds = value;
            OnPropertyChanged(nameof(ShowMilliseconds));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }
    [LocalizedCategory(typeof(Strings), nameof(Strings.TapeOtherParameters))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.ShowPrevL1Data))]
    public bool ShowLevelI
    {
        get { return _showLevelI; }
        set
        {
            _showLevelI = value;
            OnPropertyChanged(nameof(ShowLevelI));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }

    /// <summary>
    /// Starts true, unlike _showLevelI, so the current level-one display is on by default.
    /// </summary>
    private bool _showCurrentLevel1 = true;
    [LocalizedCategory(typeof(Strings), nameof(Strings.ShowCurrentLevelOne))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.Show))]
    public bool ShowCurrentLevelOne
    {
        get => _showCurrentLevel1;
        set
        {
            _showCurrentLevel1 = value;
            OnPropertyChanged(nameof(ShowCurrentLevelOne));
            OnChangindRecalculatingProperty.SafeInvoke();
        }
    }

    private Color _levelOneColor = Colors.Gray;
    [LocalizedCategory(typeof(Strings), nameof(Strings.ShowCurrentLevelOne))]
    [LocalizedDisplayName(typeof(Strings), nameof(Strings.Color))]
    public Color LevelOneColor
    {
        get => _levelOneColor;
        set
        {
            _levelOneColor = value;
            OnPropertyChanged(nameof(LevelOneColor));
        }
    }
    
    /// <summary>
    /// These defaults apply until a setter or SetSettings replaces them.
    /// </summary>
    private Color _aboveAskBelowBelowBidColor = Colors.MidnightBlue;
    private Color _buyColor = Colors.Lime;
    private Color _sellColor = Colors.Red;
    private Color _betweenColor = Colors.Gray;
    private Color _backGroundColor = Colors.Black;
    private Color _backGroundColor2 = Color.FromArgb(255, 20, 20, 20);
    private Color _speedColor = Colors.CornflowerBlue;
    private double _fontSize = 12;
    private bool _showBuySell = true;
    private int _buySellInterval = 20;
    private int _buySellWidth = 10;
    private int _priceDigits;
    private int _digitsAfterComma = 2;
    private bool _showmillisecinds;
    private bool _showLevelI = false;
    private bool _showDoi;

    #region Implementation of INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    ///     Событие об изменении значения свойства.
    /// </summary>
    /// <param name="propertyName">Наименование свойства.</param>
    protected virtual void OnPropertyChanged(string propertyName)
    {
        // Copies the delegate to a local first, so an unsubscribe on another thread between the
        // null check and the call cannot leave it null.
        var handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
