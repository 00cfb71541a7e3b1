/*
 * Period made of a probe count and a reversal value, both clamped to one or more and shown as
 * "probe/value"; the defaults give "7/4".
 */
using System;
using System.Runtime.CompilerServices;
using OBVENO.Types;
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Controls.Chart;

public class ReversalTimeFrame : BaseTimeFrameValue
{
    /// <summary>
    /// _reversal backs Value. These defaults are already in place when the base constructor builds
    /// the first display name.
    /// </summary>
    private int _probe = 7;
    private int _reversal = 4;

    public ReversalTimeFrame()
    {
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Period), Name = nameof(Strings.Probe),
        Order = 10)]
    public int Probe
    {
        get => _probe;
        set
        {
            // Zero or negative input is stored as one, so Probe = 0 with Value 4 shows "1/4".
            _probe = Math.Max(1, value);
            OnPropertyChanged(nameof(Probe));
            UpdateVisualName();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Period), Name = nameof(Strings.Value),
        Order = 20)]
    public int Value
    {
        get => _reversal;
        set
        {
            _reversal = Math.Max(1, value);
            OnPropertyChanged(nameof(Value));
            UpdateVisualName();
        }
    }

    public override string ToString()
    {
        return $"{Probe}/{Value}";
    }
}
