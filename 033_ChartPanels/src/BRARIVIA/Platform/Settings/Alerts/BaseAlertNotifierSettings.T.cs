/*
 * Narrows the notifier settings base to one logger type T. The notifier is built with T's
 * parameterless constructor, and applying settings casts the logger to T before calling the typed
 * override. A logger of any other type raises InvalidOperationException.
 */
using Utils.Common;

namespace BRARIVIA.Platform.Settings.Alerts;

public abstract class BaseAlertNotifierSettings<T> : BaseAlertNotifierSettings
    where T : class, IEnableableLogger, new()
{
    protected abstract void OnApplySettings(T notifier);

    protected override IEnableableLogger OnCreateNotifier() => new T();

    protected override void OnApplySettings(IEnableableLogger notifier)
    {
        if (notifier is not T tNotifier)
            throw new InvalidOperationException($"Canot convert to {notifier.GetTypeName()} to {typeof(T).GetTypeName(false)}");

        OnApplySettings(tNotifier);
    }
}
