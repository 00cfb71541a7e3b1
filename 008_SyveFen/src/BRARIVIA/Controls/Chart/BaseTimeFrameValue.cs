/*
 * Base for chart period settings that keeps a display name in step with its values. VisualName is
 * the Label when one is set, and otherwise the ToString text that subclasses override. Subclass
 * setters call UpdateVisualName after each change, and every change is reported through
 * PropertyChanged. KnownType lets data-contract serialization restore the listed subclasses where
 * this base type is declared.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using BRARIVIA.Localization;

namespace BRARIVIA.Controls.Chart;

[KnownType(typeof(PeriodTimeFrame))]
[KnownType(typeof(ReversalTimeFrame))]
[KnownType(typeof(CumulativeTradesTimeFrame))]
[KnownType(typeof(RangeUsTimeFrame))]
[KnownType(typeof(MinuteTimeFrame))]
public class BaseTimeFrameValue : INotifyPropertyChanged
{
    private string _visualName;
    private string _label = "";
    private int _defaultDays = 1;

    /// <summary>
    /// Derived field initializers run before this constructor, so the virtual ToString already sees
    /// subclass defaults; a new ReversalTimeFrame starts with VisualName "7/4".
    /// </summary>
    public BaseTimeFrameValue()
    {
        UpdateVisualName();
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.CommonSettings),
        Name = nameof(Strings.Label), Description = nameof(Strings.LabelDescription),
        Order = 1)]
    public string Label
    {
        get => _label;
        set
        {
            _label = value;
            OnPropertyChanged(nameof(Label));
            VisualName = _label == "" ? ToString() : _label;
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.CommonSettings),
        Name = nameof(Strings.DefaultDays), Order = 10)]
    public int DefaultDaysToLoad
    {
        get => _defaultDays;
        set
        {
            // Values below one are stored as one, so 0 or -3 both load one day.
            _defaultDays = Math.Max(1, value);
            OnPropertyChanged(nameof(DefaultDaysToLoad));
        }
    }

    [Browsable(false)]
    public string VisualName
    {
        get => _visualName;
        set
        {
            _visualName = value;
            OnPropertyChanged(nameof(VisualName));
        }
    }

    /// <summary>
    /// Reassigning Label reruns its setter, which recomputes VisualName and also raises a Label
    /// change.
    /// </summary>
    protected void UpdateVisualName()
    {
        Label = Label;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        var handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public override string ToString()
    {
        return "NoBuildIn";
    }

    /// <summary>
    /// This is a shallow copy, so the clone starts with the same PropertyChanged subscribers as the
    /// source.
    /// </summary>
    public BaseTimeFrameValue Clone()
    {
        return (BaseTimeFrameValue)MemberwiseClone();
    }
}
