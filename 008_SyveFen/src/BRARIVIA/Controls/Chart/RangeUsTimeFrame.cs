/*
 * Three-part period made of an open offset of zero or more plus trend and reversal tick counts of
 * one or more. It is shown as "offset/trend/reversal", and every setter refreshes the display
 * name.
 */
using System;
using System.Runtime.CompilerServices;
using OBVENO.Types;
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Controls.Chart;

public class RangeUsTimeFrame : BaseTimeFrameValue
{
    /// <summary>
    /// The fields start at zero and the clamps apply only through the setters, so a new instance
    /// reads "0/0/0" until TickTrend and TickReversal are assigned.
    /// </summary>
    private int _openOffset;
    private int _tickTrend;
    private int _tickReversal;

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Period), Name = nameof(Strings.OpenOffset))]
    public int OpenOffset
    {
        get => _openOffset;
        set
        {
            _openOffset = Math.Max(0, value);
            OnPropertyChanged(nameof(OpenOffset));
            UpdateVisualName();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Period), Name = nameof(Strings.TickTrend))]
    public int TickTrend
    {
        get => _tickTrend;
        set
        {
            _tickTrend = Math.Max(1, value);
            OnPropertyChanged(nameof(TickTrend));
            UpdateVisualName();
        }
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TickReversal), GroupName = nameof(Strings.Period))]
    public int TickReversal
    {
        get => _tickReversal;
        set
        {
            _tickReversal = Math.Max(1, value);
            OnPropertyChanged(nameof(TickReversal));
            UpdateVisualName();
        }
    }

    /// <summary>
    /// Offset 2, trend 10 and reversal 5 give "2/10/5".
    /// </summary>
    public override string ToString()
    {
        return $"{OpenOffset}/{TickTrend}/{TickReversal}";
    }
}
