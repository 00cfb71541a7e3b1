/*
 * Holds a caption, message text and error flag for a bound view. Each value is stored through the
 * DevExpress property storage, so setting it raises a change notification. Setting Text also
 * recomputes ShowToolTip.
 */
using System;
using System.Linq.Expressions;
using DevExpress.Mvvm;

public sealed class MessageViewModel : ViewModelBase
{
    public string Caption
    {
        get => this.GetProperty<string>((Expression<Func<string>>)(() => Caption));
        set => this.SetProperty<string>((Expression<Func<string>>)(() => Caption), value);
    }

    public string Text
    {
        get
        {
            return this.GetProperty<string>((Expression<Func<string>>)(() => Text));
        }
        set
        {
            // The callback runs after a change. Null text gives false, and 101 characters is the
            // shortest text that turns the tooltip on.
            this.SetProperty<string>((Expression<Func<string>>)(() => Text), value, () =>
            {
                ShowToolTip = value?.Length > 100;
            });
        }
    }

    public bool IsError
    {
        get => this.GetProperty<bool>((Expression<Func<bool>>)(() => IsError));
        set => this.SetProperty<bool>((Expression<Func<bool>>)(() => IsError), value);
    }

    public bool ShowToolTip
    {
        get => this.GetProperty<bool>((Expression<Func<bool>>)(() => ShowToolTip));
        set => this.SetProperty<bool>((Expression<Func<bool>>)(() => ShowToolTip), value);
    }
}
