/*
 * Single numeric period clamped to one or more and shown as its plain number. Setting 0 stores 1,
 * and the display name becomes "1" unless a Label is set.
 */
using System;
using System.Runtime.CompilerServices;
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Controls.Chart;

public class PeriodTimeFrame : BaseTimeFrameValue
{
    private int _period = 1;

    public PeriodTimeFrame()
    {
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Period), Name = nameof(Strings.Value))]
    public int Period
    {
        get => _period;
        set
        {
            _period = Math.Max(1, value);
            OnPropertyChanged(nameof(Period));
            UpdateVisualName();
        }
    }

    public override string ToString()
    {
        return Period.ToString();
    }
}
