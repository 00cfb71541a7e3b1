using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using ValidationResult = System.Windows.Controls.ValidationResult;

/// <summary>
/// View model for settings of a news feed.
/// </summary>
internal sealed class NewsFeedSettingsViewModel : NotifyDataErrorInfoViewModel
{
    private readonly DelegateCommand<CancelEventArgs> okCommand;
    private readonly AsyncCommand checkUrlCommand;
    private readonly INewsFeedSettingsRepository service;
    private readonly IEnumerable<NewsFeedSettings> newsFeeds;

    /// <summary>
    /// Create a new instance of <see cref="NewsFeedSettingsViewModel"/> object.
    /// </summary>
    /// <param name="model">Settings for the selected news feed.</param>
    /// <param name="service">Instance of <see cref="INewsFeedSettingsRepository"/>.</param>
    /// <param name="newsFeeds">List of all available news feeds.</param>
    public NewsFeedSettingsViewModel(NewsFeedSettings model, INewsFeedSettingsRepository service, IEnumerable<NewsFeedSettings> newsFeeds)
    {
        if (service == null)
        {
            throw new ArgumentNullException(nameof(service));
        }

        if (newsFeeds == null)
        {
            throw new ArgumentNullException(nameof(newsFeeds));
        }

        this.service = service;
        this.newsFeeds = newsFeeds;
        okCommand = new DelegateCommand<CancelEventArgs>(OnOkExecute, OnOkCanExecute);
        checkUrlCommand = new AsyncCommand(OnCheckUrlExecute, OnCheckUrlCanExecute);

        Model = model;
    }

    /// <summary>
    /// Gets or sets name for the news feed. This name will displayed in the list of news feeds.
    /// </summary>
    [Required]
    [StringLength(128)]
    public string Name
    {
        get => GetProperty(() => Name);
        set => SetProperty(() => Name, value, () => ValidateProperty(() => Name, value, OnValidateNewsFeedName));
    }

    /// <summary>
    /// Gets or sets URL for the news feed.
    /// </summary>
    [Url]
    [Required]
    public string Url
    {
        get => GetProperty(() => Url);
        set => SetProperty(() => Url, value, () => ValidateProperty(() => Url, value, OnValidateNewsFeedUrl));
    }

    /// <summary>
    /// Gets or sets settings for the news feed.
    /// </summary>
    public NewsFeedSettings Model
    {
        get => GetProperty(() => Model);
        set => SetProperty(() => Model, value, () => OnModelChanger(value));
    }

    /// <summary>
    /// Gets or sets a value indicating whether news are being loaded.
    /// </summary>
    public bool IsNewsLoading
    {
        get => GetProperty(() => IsNewsLoading);
        set => SetProperty(() => IsNewsLoading, value);
    }

    /// <summary>
    /// Gets or sets news source.
    /// </summary>
    public ObservableCollection<Notification> NewsSource
    {
        get => GetProperty(() => NewsSource);
        set => SetProperty(() => NewsSource, value);
    }

    /// <summary>
    /// Gets or sets a value that news preview is open.
    /// </summary>
    public bool IsNewsOpen
    {
        get => GetProperty(() => IsNewsOpen);
        set => SetProperty(() => IsNewsOpen, value);
    }

    /// <summary>
    /// Gets or sets a value that loading news have errors.
    /// </summary>
    public bool HasNewLoadingErrors
    {
        get => GetProperty(() => HasNewLoadingErrors);
        set => SetProperty(() => HasNewLoadingErrors, value);
    }

    /// <summary>
    /// Gets or sets a value that loaded news feed has any news.
    /// </summary>
    public bool HasNews
    {
        get => GetProperty(() => HasNews);
        set => SetProperty(() => HasNews, value);
    }

    private void OnModelChanger(NewsFeedSettings model)
    {
        // Assigned through SetProperty without validation, so loading a model does not raise
        // errors before the user edits anything.
        SetProperty(() => Name, model.Name);
        SetProperty(() => Url, model.Url);
    }

    private ValidationResult OnValidateNewsFeedName(string name)
    {
        // A name counts as a duplicate only when it belongs to another feed, so the edited feed
        // may keep its own name. The comparison is ordinal and case-sensitive.
        if (newsFeeds.Any(f => f.Name == name && f != Model))
        {
            return new ValidationResult(false, Strings.NewsFeedNameExitsError);
        }

        // Runs the attribute checks on the property, [Required] and [StringLength(128)] for Name
        // and [Url] and [Required] for Url, after the duplicate check passes.
        return OnValidateProperty(nameof(Name), name);
    }

    private ValidationResult OnValidateNewsFeedUrl(string url)
    {
        if (newsFeeds.Any(f => f.Url == url && f != Model))
        {
            return new ValidationResult(false, Strings.NewsFeedNameExitsError);
        }

        return OnValidateProperty(nameof(Url), url);
    }

    private ValidationResult OnValidateProperty(string name, object value)
    {
        if (!ValidationExtensions2.ValidatePropertyValue(this, value, name, out var results))
        {
            // Only the first attribute error is shown.
            return new ValidationResult(false, results.FirstOrDefault());
        }

        return ValidationResult.ValidResult;
    }

    private bool Validate()
    {
        // Both properties are checked again on confirmation, because a field the user never edited
        // has not been validated yet.
        ValidateProperty(() => Name, Name, OnValidateNewsFeedName);
        ValidateProperty(() => Url, Url, OnValidateNewsFeedUrl);
        return !HasErrors;
    }

    private void UpdateSettings(NewsFeedSettings settings)
    {
        settings.Name = Name;
        settings.Url = Url;
    }

    private NewsFeedSettings CreateNewFeed()
    {
        var feed = new NewsFeedSettings()
        {
            Id = Guid.NewGuid(),
            Name = Name ?? Strings.NewsFeedDefaulstName,
            Url = Url,
            IsEnabled = true,
        };

        return feed;
    }

    /// <summary>
    /// Gets a command that apply feed settings.
    /// </summary>
    public IDelegateCommand OkCommand => okCommand;

    /// <summary>
    /// Confirmation is blocked while a check or preview is running, so two saves cannot overlap.
    /// </summary>
    private bool OnOkCanExecute(CancelEventArgs args) => !HasErrors && !IsNewsLoading;

    private async void OnOkExecute(CancelEventArgs args)
    {
        if (!Validate())
        {
            args.Cancel = true;
            return;
        }

        // The dialog is always kept open here; it closes only through dialogService.Close below,
        // after the feed has been checked and the settings applied.
        args.Cancel = true;

        // The feed is checked again on confirmation, using a fresh settings object built from Name
        // and Url rather than Model. Model itself is changed only after the check succeeds.
        ItemVisibility result;
        try
        {
            IsNewsLoading = true;

            var settings = CreateNewFeed();
            result = await service.SaveAsync(settings);
        }
        finally
        {
            // Reset in finally so a failing check does not leave OkCommand disabled, since
            // OnOkCanExecute requires IsNewsLoading to be false.
            IsNewsLoading = false;
        }

        if (!result.GetIsVisible())
        {
            DialogExtensions3.ShowConfiguredMessageBox(this, Strings.CheckFeedSettingsErrorMessage, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning, null);
            return;
        }

        var dialogService = GetService<ICurrentDialogService>();

        // Finds the dialog button bound to OkCommand. If there is no such button, or UICommands is
        // null, nothing is applied and the dialog stays open.
        var command = dialogService.UICommands?.FirstOrDefault(OnValidateCommand);
        if (command is not null)
        {
            UpdateSettings(Model);
            // The command is cleared before closing so the dialog service does not run OkCommand a
            // second time for the same button.
            command.Command = null;
            dialogService.Close(command);
        }
    }

    private bool OnValidateCommand(UICommand command) => command.Command.Equals(OkCommand);

    /// <summary>
    /// Gets a command that define test news feed.
    /// </summary>
    public IDelegateCommand CheckUrlCommand => checkUrlCommand;

    private async Task OnCheckUrlExecute()
    {
        try
        {
            // Old preview items are removed and the flags reset before loading, so a failed load
            // never shows results from an earlier URL.
            NewsSource?.Clear();
            IsNewsLoading = true;
            IsNewsOpen = false;
            HasNews = false;
            HasNewLoadingErrors = false;
            var settings = CreateNewFeed();
            var result = await service.SaveAsync(settings);
            if (result.GetIsVisible())
            {
                var news = result.GetChildren();
                // A new collection is assigned instead of filling the old one, so views bound to
                // NewsSource are notified through the property change.
                NewsSource = new ObservableCollection<Notification>(news);
                HasNews = NewsSource.Count > 0;
                IsNewsOpen = true;
            }
            else
            {
                // The preview panel opens on failure too, so the error state can be displayed.
                IsNewsOpen = true;
                HasNewLoadingErrors = true;
            }
        }
        finally
        {
            IsNewsLoading = false;
        }
    }

    private bool OnCheckUrlCanExecute() => Uri.IsWellFormedUriString(Url, UriKind.Absolute);
}
