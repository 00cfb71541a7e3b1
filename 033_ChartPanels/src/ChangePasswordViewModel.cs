/*
 * Runs a password-change dialog. The view binds the old, new and repeated passwords, and the
 * change command is enabled only when there are no validation errors, all three fields hold
 * non-blank text, and the new and repeated values match. Running the command passes the old and
 * new pair to the injected IPasswordChanger. The outcome comes back through two changer events
 * subscribed in the constructor: success sets IsSuccessfull and closes the current window, and
 * failure shows the error in a message box. The closing command unsubscribes both handlers, so the
 * changer stops referencing this view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using BRARIVIA.Localization;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.Extensions;
using Utils.Common;
using Utils.Common.Logging;

/// <summary>
/// View Model для диалога смены паролей.
/// </summary>
public sealed class ChangePasswordViewModel : NotifyDataErrorInfoViewModel,
                                              IWithDefaultDialogSize,
                                              IWithDisplayTitle
{
    private readonly IPasswordChanger changer;

    /// <summary>
    /// Создает экземпляр класса <see cref="ChangePasswordViewModel"/>.
    /// </summary>
    /// <param name="changer">Сервис смены паролей.</param>
    /// <exception cref="ArgumentNullException">Param <paramref name="changer"/> is <see langword="null"/>.</exception>
    public ChangePasswordViewModel(IPasswordChanger changer)
    {
        if (changer is null)
        {
            throw new ArgumentNullException(nameof(changer));
        }

        this.DefaultDialogSize = new Size(250, 0);
        this.changer = changer;
        // These subscriptions are removed only in Closing, so the view has to run ClosingCommand
        // when the window closes.
        this.changer.PasswordChangedSuccessfully += this.Changer_PasswordChangedSuccessfully;
        this.changer.PasswordChangingFailed += this.Changer_PasswordChangingFailed;
    }

    /// <summary>
    /// Был ли произведен успешный обмен паролями.
    /// </summary>
    public bool IsSuccessfull
    {
        get => this.GetProperty(() => this.IsSuccessfull);
        set => this.SetProperty(() => this.IsSuccessfull, value);
    }

    /// <inheritdoc />
    public Size DefaultDialogSize
    {
        get => this.GetProperty(() => this.DefaultDialogSize);
        set => this.SetProperty(() => this.DefaultDialogSize, value);
    }

    /// <inheritdoc />
    public string DisplayTitle
    {
        get => this.GetProperty(() => this.DisplayTitle);
        set => this.SetProperty(() => this.DisplayTitle, value);
    }

    /// <summary>
    /// Текущий пароль.
    /// </summary>
    public string OldPassword
    {
        get => this.GetProperty(() => this.OldPassword);
        set => this.SetProperty(() => this.OldPassword, value);
    }

    /// <summary>
    /// Новый пароль.
    /// </summary>
    public string NewPassword
    {
        get => this.GetProperty(() => this.NewPassword);
        set => this.SetProperty(() => this.NewPassword, value, this.RevalidateRepeatNewPassword);
    }

    /// <summary>
    /// Новый пароль (повтор).
    /// </summary>
    public string RepeatNewPassword
    {
        get => this.GetProperty(() => this.RepeatNewPassword);
        // RepeatNewPassword_Validate checks each value stored here against the current
        // NewPassword.
        set => this.SetValidatableProperty(() => this.RepeatNewPassword, value, this.RepeatNewPassword_Validate);
    }

    /// <summary>
    /// The failure handler is invoked through GuiAsync and shows the error message with
    /// DisplayTitle as the caption.
    /// </summary>
    private void Changer_PasswordChangingFailed(Exception error) => this.GuiAsync(() => this.GetService<IMessageBoxService>()
        .Show(error.Message, this.DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Error));

    private void Changer_PasswordChangedSuccessfully() => this.GuiAsync(() =>
                                                                {
                                                                    // The flag is set before the window closes, so code
                                                                    // that reads IsSuccessfull once the dialog is gone
                                                                    // sees true.
                                                                    this.IsSuccessfull = true;
                                                                    this.GetService<ICurrentWindowService>().Close();
                                                                });

    /// <summary>
    /// Команда смены пароля.
    /// </summary>
    public ICommand ChageCommand => new DelegateCommand(this.Change, this.ValidChage);

    /// <summary>
    /// With old "a" and new and repeat both "x1", this returns true, but a repeat of "x2" returns
    /// false. Values of only spaces also fail, even when they match.
    /// </summary>
    private bool ValidChage() => !this.HasErrors &&
                                 !this.OldPassword.IsNullOrWhiteSpace() &&
                                 !this.NewPassword.IsNullOrWhiteSpace() &&
                                 !this.RepeatNewPassword.IsNullOrWhiteSpace() &&
                                 this.NewPassword == this.RepeatNewPassword;

    private void Change()
    {
        try
        {
            // No result is returned here; success or failure arrives later through the changer
            // events.
            this.changer.ChangePassword(this.OldPassword, this.NewPassword);
        }
        catch (Exception ex)
        {
            // Exceptions thrown directly by ChangePassword are logged and then shown the same way
            // as the failure event.
            this.LogError(nameof(this.Change), ex, true);
            this.GetService<IMessageBoxService>().Show(ex.Message, this.DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Закрытие окна.
    /// </summary>
    public ICommand ClosingCommand => new DelegateCommand(this.Closing);

    private void Closing()
    {
        this.changer.PasswordChangedSuccessfully -= this.Changer_PasswordChangedSuccessfully;
        this.changer.PasswordChangingFailed -= this.Changer_PasswordChangingFailed;
    }

    /// <summary>
    /// Only RepeatNewPassword is validated; editing NewPassword re-applies it so this error is
    /// refreshed; ValidChage compares the two again.
    /// </summary>
    private void RevalidateRepeatNewPassword()
    {
        var repeat = this.RepeatNewPassword;
        // Setting null and then the old value makes both assignments real changes, so the
        // validator runs again on the restored value against the new NewPassword.
        this.RepeatNewPassword = null;
        this.RepeatNewPassword = repeat;
    }

    /// <summary>
    /// With NewPassword "abc", the value "abd" gives PasswordsNotMatchError and "abc" is valid;
    /// when both are null they also count as a match.
    /// </summary>
    private ValidationResult RepeatNewPassword_Validate(string value) =>
        value != this.NewPassword ?
            new ValidationResult(false, Strings.PasswordsNotMatchError) :
            new ValidationResult(true, string.Empty);
}
