/*
 * Collects a first name, last name and email, checks each value in its setter, and on request
 * sends them to the demo provider. The returned settings string is read as connector settings and
 * added to the result collection, after which the window closes. The busy flag and the validation
 * errors together decide whether the request command can run. Failures are logged and shown to the
 * user in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Core;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Serialization;

/// <summary>
/// Модель View для формы запроса нового демо CQG
/// </summary>
internal sealed class DemoRequestViewModel : NotifyDataErrorInfoViewModel
{
    private readonly ICqgDemoProvider cqgDemoProvider;
    private readonly IConnectorSettingsCollection resultHandler;

    /// <summary>
    /// Both dependencies are required; a null argument throws before any field is assigned.
    /// </summary>
    public DemoRequestViewModel(ICqgDemoProvider cqgDemoProvider, IConnectorSettingsCollection resultHandler)
    {
        if (cqgDemoProvider == null)
            throw new ArgumentNullException(nameof(cqgDemoProvider));
        if (resultHandler == null)
            throw new ArgumentNullException(nameof(resultHandler));

        this.cqgDemoProvider = cqgDemoProvider;
        this.resultHandler = resultHandler;

        // These go through the validating setters, where an empty string fails the required check,
        // so the form starts with errors until each field is filled in.
        FirstName = string.Empty;
        LastName = string.Empty;
        Email = string.Empty;
    }

    /// <summary>
    /// Имя
    /// </summary>
    public string FirstName
    {
        get => GetProperty(() => FirstName);
        set => SetValidatableProperty(() => FirstName, value, firstName =>
        {
            // The required check runs first, so input such as "  " reports the required message
            // rather than the pattern message.
            if (firstName.IsNullOrWhiteSpace())
                return new ValidationResult(false, Strings.FirstNameIsRequiredError);

            // Names are checked against the secondary pattern, while Email uses the primary one.
            if (!ValidationExtensions2.MatchesSecondaryPattern(firstName))
                return new ValidationResult(false, Strings.FirstNameMustBeLatinError);

            return new ValidationResult(true, string.Empty);
        });
    }

    /// <summary>
    /// Фамилия
    /// </summary>
    public string LastName
    {
        get => GetProperty(() => LastName);
        set => SetValidatableProperty(() => LastName, value, lastName =>
        {
            if (lastName.IsNullOrWhiteSpace())
                return new ValidationResult(false, Strings.LastNameIsRequiredError);

            if (!ValidationExtensions2.MatchesSecondaryPattern(lastName))
                return new ValidationResult(false, Strings.LastNameMustBeLatinError);

            return new ValidationResult(true, string.Empty);
        });
    }

    /// <summary>
    /// Email
    /// </summary>
    public string Email
    {
        get => GetProperty(() => Email);
        set => SetValidatableProperty(() => Email, value, email =>
        {
            if (email.IsNullOrWhiteSpace())
                return new ValidationResult(false, Strings.EmailIsRequiredError);

            if (!ValidationExtensions2.MatchesPrimaryPattern(email))
                return new ValidationResult(false, Strings.EmailInvalidFormatError);

            return new ValidationResult(true, string.Empty);
        });
    }

    /// <summary>
    /// Идет запрос?
    /// </summary>
    public bool IsBusy
    {
        get => GetProperty(() => IsBusy);
        set => SetProperty(() => IsBusy, value);
    }

    /// <summary>
    /// Создать настройки подключения из строки настроек коннектора
    /// </summary>
    private IConnectorSettings CreateSettingsFromString(string settingsString)
    {
        try
        {
            var serializer = new NewtonsoftJsonSerializer
            {
                SerializePasswordAsSimpleString = true
            };

            // The response text is turned into bytes and read as IConnectorSettings. Any exception
            // is reported through ProcessError, and null is returned instead of the exception
            // propagating.
            return serializer.Deserialize<IConnectorSettings>(settingsString.ToBytes());
        }
        catch (Exception e)
        {
            ProcessError(UIStrings.CqgDemoSettingsCreationError, e);
        }

        // A null result makes RequestDemo skip AddSettings, but the window still closes.
        return null;
    }

    /// <summary>
    /// Обработать исключение
    /// </summary>
    private void ProcessError(string friendlyMessage, Exception exception)
    {
        // The log always gets the same fixed message with the exception, while the user sees
        // whatever friendly text the caller passed in.
        LoggerHelper.LogError(this, UIStrings.CqgDemoPreloadErrorLogMessage, exception, true);
        this.GetService<IMessageBoxService>().Show(friendlyMessage, Strings.CQGNewDemoTitle, MessageBoxButton.OK, MessageBoxImage.Error);
    }

    /// <summary>
    /// Команда закрытия
    /// </summary>
    public ICommand ClosingCommand
    {
        get => new DelegateCommand(() =>
        {

        });
    }

    /// <summary>
    /// Команда запроса демо-доступа
    /// </summary>
    public ICommand RequestDemoCommand
    {
        // A new command is built on every get. Its can-execute check blocks a request while one is
        // running or while any field has errors.
        get => new DelegateCommand(RequestDemo,
            () => !IsBusy && !HasErrors);
    }

    /// <summary>
    /// Запросить демо-доступ
    /// </summary>
    private async void RequestDemo()
    {
        try
        {
            // This is set before the await, so the command cannot run again while the request is
            // in flight.
            IsBusy = true;

            var request = new CqgDemoRequest()
            {
                Email = Email,
                FirstName = FirstName,
                LastName = LastName
            };

            var settingsResponse = await cqgDemoProvider.RequestCqgDemo(request);
            var settings = CreateSettingsFromString(settingsResponse);
            if (settings != null)
                resultHandler.AddSettings(settings);

            // Busy is cleared before closing. The window closes even when settings came back null,
            // because that error was already shown.
            IsBusy = false;
            GetService<ICurrentWindowService>().Close();
        }
        catch (Exception e)
        {
            // An exception from the provider or from AddSettings resets busy and shows the
            // exception's own message. The window is left open.
            IsBusy = false;
            ProcessError(e.Message, e);
        }
    }
}
