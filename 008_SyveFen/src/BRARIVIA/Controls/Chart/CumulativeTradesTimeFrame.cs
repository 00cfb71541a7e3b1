/*
 * Period bounded by a minimum and a maximum count, each clamped to zero or more, where zero leaves
 * that bound out of the text. Each change refreshes the display name.
 */
using System;
using System.Runtime.CompilerServices;
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Controls.Chart;

public class CumulativeTradesTimeFrame : BaseTimeFrameValue
{
    private int _min;
    private int _max;

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Period), Name = nameof(Strings.Minimum),
        Description = nameof(Strings.SetZeroToIgnore), Order = 10)]
    public int Minimum
    {
        get => _min;
        set
        {
            // Negative input is stored as zero, which ToString then treats as no lower bound.
            _min = Math.Max(0, value);
            OnPropertyChanged(nameof(Minimum));
            UpdateVisualName();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Period), Name = nameof(Strings.Maximum),
        Description = nameof(Strings.SetZeroToIgnore),
        Order = 20)]
    public int Maximum
    {
        get => _max;
        set
        {
            _max = Math.Max(0, value);
            OnPropertyChanged(nameof(Maximum));
            UpdateVisualName();
        }
    }

    /// <summary>
    /// Minimum 0 and maximum 0 give "$", 0 and 500 give "[..500", 200 and 0 give "[200", and 200
    /// and 500 give "200..500".
    /// </summary>
    public override string ToString()
    {
        if (Minimum == 0 && Maximum == 0)
            return "$";
        if (Minimum == 0 && Maximum != 0)
            return "[.." + Maximum.ToString();
        if (Minimum != 0 && Maximum == 0)
            return "[" + Minimum.ToString();
        return $"{Minimum}..{Maximum}";
    }
}
