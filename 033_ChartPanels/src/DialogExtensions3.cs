using System.Reflection;
using System.Windows;

using DevExpress.Mvvm;
using DevExpress.Xpf.Core;

using JetBrains.Annotations;

using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;

/// <summary>
/// Provides extension methods for WPF related types
/// </summary>
[PublicAPI]
public static class DialogExtensions3
{
    /// <summary>
    /// Reads the non-public WPF Window field "inVisualTreeChange" through reflection; if the field
    /// cannot be found, the result is false rather than an exception.
    /// </summary>
    public static bool IsWindowFlagSet([NotNull] this Window window)
    {
        var mi = typeof(Window).GetField("inVisualTreeChange", BindingFlags.Instance | BindingFlags.NonPublic);

        return mi != null && (bool)mi.GetValue(window);
    }

    /// <summary>
    /// Shows a MessageBox configured with the given content and returns its <see cref="MessageBoxResult"/>
    /// </summary>
    /// <param name="message">Message content of the MessageBox</param>
    /// <param name="caption">Caption of the MessageBox</param>
    /// <param name="buttons">Specifies the buttons on the MessageBox</param>
    /// <param name="icon">Specifies the icon on the MessageBox</param>
    /// <param name="dialogServiceServiceKey">Specifies the dialog service key</param>
    /// <returns>A <see cref="MessageBoxResult"/> which contains the pressed button in the dialog</returns>
    public static MessageBoxResult ShowConfiguredMessageBox(
        [NotNull] this ISupportServices service,
        string message,
        string caption,
        MessageBoxButton buttons,
        MessageBoxImage icon,
        string dialogServiceServiceKey)
    {
        // Throws if no IDialogService is registered under the key, because the result of
        // GetService is used directly. The view model passed as the dialog's owner is the service
        // itself.
        return service.ServiceContainer.GetService<IDialogService>(dialogServiceServiceKey)
            .ShowMessageBox(service, configuration =>
                configuration.Message(message).Caption(caption).Buttons(buttons).Icon(icon))
                .GetMessageBoxResult();
    }
}
