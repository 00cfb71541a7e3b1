/*
 * Holds the user-editable settings of a bar timer drawn over the price area: the time format, the
 * mode (time to end of candle or current time), pixel offsets, text size, two colors and the
 * corner location. Each property setter stores its value and then calls the inherited CreateEvent,
 * so every change follows the same path. GetPanel requests a panel that overlays the price and
 * uses custom drawing. The Display attributes give each property a localized caption and group for
 * a property editor.
 */
namespace SyveFen.Indicators.IndicatorsParameters;

using System;
using Chartingg;
using BRARIVIA.Attributes;
using System.ComponentModel.DataAnnotations;
using Indicators.other;
using BRARIVIA.Localization;

[HelpLink("https://support.vendor.example/knowledge-bases/2/articles/9196-bar-timer")]
public class BarTimerIndicatorSettings : IndicatorSettings
{
    /// <summary>
    /// Public System.Drawing colors that the buycolor and buybg properties expose as WPF media
    /// colors; the default buy color is green 128 with alpha 218.
    /// </summary>
    public System.Drawing.Color BuyColor = System.Drawing.Color.FromArgb(218, 0, 128, 0);
    public System.Drawing.Color BackGroundBuy = System.Drawing.Color.Gainsboro;
    /// <summary>
    /// Both start at their enum's first member, Auto and TimeToEndOfCandle.
    /// </summary>
    Format timeFormat;
    Mode mode;
    /// <summary>
    /// Defaults are 10 and 10 for the offsets and 15 for size; the offset setters store any int,
    /// including negatives.
    /// </summary>
    int offsetX = 10;
    int offsetY = 10;
    int size = 15;

    /// <summary>
    /// Builds a new panel on each call, ignoring chartBox.
    /// </summary>
    public override Panel GetPanel(IChartCore chartBox)
    {
        return new Panel()
        {
            OverlayOnPrice = true,
            CustomDrawing = true
        };
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TimeFormat), GroupName = nameof(Strings.TimeSettings))]
    public Format DateFormat
    {
        get { return timeFormat; }
        set
        {
            timeFormat = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Mode), GroupName = nameof(Strings.TimeSettings))]
    public Mode SelectedMode
    {
        get { return mode; }
        set
        {
            mode = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.OffsetX), GroupName = nameof(Strings.Settings))]
    public int OffsetX
    {
        get { return offsetX; }
        set
        {
            offsetX = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.OffsetY), GroupName = nameof(Strings.Settings))]
    public int OffsetY
    {
        get { return offsetY; }
        set
        {
            offsetY = value;
            CreateEvent();
        }
    }    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Colors))]
    public System.Windows.Media.Color buycolor
    {
        // The stored field stays a System.Drawing color, and To() converts it in each direction.
        get { return BuyColor.To(); }
        set
        {
            BuyColor = value.To();
            CreateEvent();
        }
    }
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BackGround), GroupName = nameof(Strings.Colors))]
    public System.Windows.Media.Color buybg
    {
        get { return BackGroundBuy.To(); }
        set
        {
            BackGroundBuy = value.To();
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Size), GroupName = nameof(Strings.Settings))]
    public int Size
    {
        get { return size; }
        set
        {
            // Size never drops below 1, so 0 or -5 is stored as 1, while 20 stays 20.
            size = Math.Max(value, 1);
            CreateEvent();
        }
    }

    /// <summary>
    /// Defaults to the bottom-right corner.
    /// </summary>
    Location locationValue = Location.BottomRight;
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Location), GroupName = nameof(Strings.Settings))]
    public Location location
    {
        get { return locationValue; }
        set { locationValue = value; CreateEvent(); }
    }

    public override String ToString()
    {
        // The inherited InstanceNumber tells instances apart, so instance 2 shows as "BarTimer2".
        return $"BarTimer{InstanceNumber}";
    }

    public enum Location
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>
    /// The Display names on each member are what an editor shows in place of the raw enum names.
    /// </summary>
    public enum Format
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Auto))]
        Auto,
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.HHMMSS))]
        HHMMSS,
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.HHMMSSPM))]
        HHMMSSPM,
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MMSS))]
        MMSS,
    }
    public enum Mode
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TimeToEndOfCandle))]
        TimeToEndOfCandle,
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CurrentTime))]
        CurrentTime
    }
}
