/*
 * Time-based period chosen from the TF enum, with a separate count that is used only when
 * TimeFrame is TF.Custom. Both setters refresh the display name, which is built from ToString.
 */
using System;
using System.Runtime.CompilerServices;
using OBVENO.Types;
using BRARIVIA.Localization;
using TF = OBVENO.Types.TF;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Controls.Chart;

public class MinuteTimeFrame : BaseTimeFrameValue
{
    private TF _tf = TF.M1;
    private int _customTf = 1;

    public MinuteTimeFrame()
    {
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Period), Name = nameof(Strings.TimeFrame), Order = 1)]
    public TF TimeFrame
    {
        get => _tf;
        set
        {
            _tf = value;
            OnPropertyChanged(nameof(TimeFrame));
            UpdateVisualName();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Period), Name = nameof(Strings.CustomTimeFrame), Description = nameof(Strings.CustomTimeFrameDescription), Order = 10)]
    public int CustomTimeFrame
    {
        get => _customTf;
        set
        {
            // Clamped to at least one. It changes neither the minutes nor the text unless
            // TimeFrame is Custom.
            _customTf = Math.Max(1, value);
            OnPropertyChanged(nameof(CustomTimeFrame));
            UpdateVisualName();
        }
    }

    /// <summary>
    /// Returns the numeric value of the TF member for built-in frames and CustomTimeFrame for
    /// Custom, so Custom with 7 gives 7.
    /// </summary>
    public int GetMinutes()
    {
        return TimeFrame != TF.Custom
            ? (int)TimeFrame
            : CustomTimeFrame;
    }

    /// <summary>
    /// Custom with 7 reads "m7". A TF value with no case here throws. Because the TimeFrame setter
    /// refreshes the display name, while no Label is set, assigning such a value stores it and then
    /// throws from the setter.
    /// </summary>
    public override string ToString()
    {
        switch (TimeFrame)
        {
            case TF.M1:
                return "1m";
            case TF.M5:
                return "5m";
            case TF.M10:
                return "10m";
            case TF.M15:
                return "15m";
            case TF.M30:
                return "30m";
            case TF.M60:
                return "1h";
            case TF.H4:
                return "4h";
            case TF.Daily:
                return "1d";
            case TF.Weekly:
                return "1w";
            case TF.Custom:
                return $"m{CustomTimeFrame}";
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
