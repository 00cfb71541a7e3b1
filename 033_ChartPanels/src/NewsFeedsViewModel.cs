/*
 * Lists the stored news feed settings for editing, wraps each model in a view model, and runs
 * add/edit dialogs and delete confirmations through the base CRUD class. A change to any item's
 * IsEnabled goes straight to the repository: enabling calls EnableAsync, and disabling calls
 * RemoveAsync. IsEnabledAll is a three-state summary of all items, and setting it pushes one value
 * to every item in a single batch call. After an add or an edit, the parent news list is
 * refreshed. ToViewModel attaches the change handler, and LoadAsync detaches it from the current
 * items before reloading.
 */
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Utils.Common;
using Utils.Common.Logging;

internal sealed class NewsFeedsViewModel : CrudViewModel<NewsFeedSettings, NewsFeedSettingsViewModel2,
    Guid>
{
    #region Public and private fields and properties

    private readonly INewsFeedSettingsRepository _repository;
    private readonly NewsListViewModel _newsList;
    /// <summary>
    /// Null means the items disagree, or that there are no items.
    /// </summary>
    private bool? _isEnabledAll;

    public bool? IsEnabledAll
    {
        get => _isEnabledAll;
        // The callback applies a true or false value to every item. SelectNewsFeeds ignores null,
        // so a mixed state never writes to the repository.
        set => SetValue(ref _isEnabledAll, value, () => SelectNewsFeeds(value));
    }

    public NewsListViewModel Parent => _newsList;

    #endregion


    #region Constructors

    public NewsFeedsViewModel(INewsFeedSettingsRepository repository, NewsListViewModel newsList)
        : base(repository)
    {
        if (newsList == null) throw new ArgumentNullException(nameof(newsList));
        _repository = repository;
        _newsList = newsList;
    }

    #endregion

    #region Protected methods

    public override async Task LoadAsync()
    {
        // Items that are about to be replaced lose their handler, so they can no longer trigger
        // repository calls.
        foreach (var viewModel in ItemsSource)
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;

        await base.LoadAsync();

        // This assigns the field rather than the property, so SelectNewsFeeds does not run and
        // loading makes no repository writes.
        _isEnabledAll = GetNewsFeedsIsEnabledAll(ItemsSource);
        RaisePropertyChanged(nameof(IsEnabledAll));
    }

    protected override async void OnItemEdited(NewsFeedSettingsViewModel2 viewModel)
    {
        base.OnItemEdited(viewModel);

        // The parent news list is refreshed after the base handling so it reflects the edited
        // feed.
        await Parent.RefreshAsync();
    }

    protected override async void OnItemAdded(NewsFeedSettingsViewModel2 viewModel)
    {
        base.OnItemAdded(viewModel);

        await Parent.RefreshAsync();
    }

    protected override DialogResult<NewsFeedSettings> GetNewItem()
    {
        // A new feed gets a fresh Guid and starts enabled. If the dialog is cancelled, Result is
        // null.
        var settings = new NewsFeedSettings { Id = Guid.NewGuid(), IsEnabled = true };
        var isOk = TryGetModel(true, settings);
        var dialogResult = new DialogResult<NewsFeedSettings>
        {
            IsOk = isOk,
            Result = isOk
                ? settings
                : null
        };
        return dialogResult;
    }

    protected override bool IsEditAllowed(NewsFeedSettingsViewModel2 viewModel)
    {
        // The dialog works on the item's own Model. On OK, the view model re-reads that model so
        // its bound values update.
        var dialogResult = TryGetModel(false, viewModel.Model);
        if (dialogResult)
        {
            viewModel.RefreshFromModel();
        }

        return dialogResult;
    }

    protected override bool IsDeleteAllowed(NewsFeedSettingsViewModel2 viewModel)
    {
        // Deletion proceeds only when the user answers Yes.
        var dialogResult = DialogExtensions3.ShowConfiguredMessageBox(this, Strings.DeleteNewsFeed.Put(viewModel.Name), Strings.NewsFeeds,
            MessageBoxButton.YesNo, MessageBoxImage.Question, null) == MessageBoxResult.Yes;
        return dialogResult;
    }

    protected override NewsFeedSettingsViewModel2 ToViewModel(NewsFeedSettings model)
    {
        var viewModel = new NewsFeedSettingsViewModel2(model)
            .SetParentViewModel(this);
        // Every view model created here is subscribed, which is why LoadAsync and SelectNewsFeeds
        // detach the handler.
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
        return viewModel;
    }

    protected override NewsFeedSettings ToModel(NewsFeedSettingsViewModel2 viewModel) => viewModel.Model;

    #endregion

    #region Private methods

    /// <summary>
    /// For example, [true, true] gives true. [true, false] gives null, because the first item sets
    /// true and the second differs. An empty list gives null.
    /// </summary>
    private bool? GetNewsFeedsIsEnabledAll(IEnumerable<NewsFeedSettingsViewModel2> values)
    {
        bool? result = null;
        foreach (var viewModel in values)
        {
            result ??= viewModel.IsEnabled;
            if (result != viewModel.IsEnabled) return null;
        }

        return result;
    }

    private async void SelectNewsFeeds(bool? isSelect)
    {
        if (!isSelect.HasValue) return;

        var viewModels = new LinkedList<Guid>();

        foreach (var viewModel in ItemsSource)
        {
            // The handler is detached while IsEnabled is set, so there is no per-item repository
            // call. One batch call follows instead.
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;

            viewModel.IsEnabled = isSelect.Value;

            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            viewModels.AddLast(viewModel.Model.Id);
        }

        if (isSelect.HasValue)
        {
            // True enables all collected ids in one call. False removes them in one call.
            await (isSelect.Value
                ? EnableItemsAsync(viewModels)
                : DisableItemsAsync(viewModels));
        }
    }

    private async Task EnableItemsAsync(IEnumerable<Guid> newsFeedIds)
    {
        try
        {
            await _repository.EnableAsync(newsFeedIds);
        }
        catch (Exception e)
        {
            // Failures are logged and swallowed, so the item keeps its new IsEnabled value.
            LoggerHelper.LogError(this, $"{nameof(EnableItemsAsync)}() error", e, true);
        }
    }

    private async Task DisableItemsAsync(IEnumerable<Guid> newsFeedIds)
    {
        try
        {
            // For this repository, disabling a feed is carried out by removing it.
            await _repository.RemoveAsync(newsFeedIds);
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, $"{nameof(DisableItemsAsync)}() error", e, true);
        }
    }

    private async void ViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only view models subscribed in ToViewModel raise this event, so the cast expects that
        // type.
        var viewModel = (NewsFeedSettingsViewModel2)sender!;
        if (e.PropertyName == nameof(NewsFeedSettings.IsEnabled))
        {
            if (viewModel.IsEnabled)
            {
                await EnableItemsAsync(new[] { viewModel.Model.Id });
            }
            else
            {
                await DisableItemsAsync(new[] { viewModel.Model.Id });
            }

            // The summary is recomputed after each toggle. Assigning the field avoids starting a
            // batch update.
            var isEnabled = GetNewsFeedsIsEnabledAll(ItemsSource);
            _isEnabledAll = isEnabled;
            RaisePropertyChanged(nameof(IsEnabledAll));
        }
    }

    private bool TryGetModel(bool isNew, NewsFeedSettings settings)
    {
        // Every current model, including the one being edited, is passed to the dialog as the used
        // set.
        var usedUrls = Enumerable.ToArray(ItemsSource
            .Select(viewModel => viewModel.Model));

        var parameters = new NewsFeedSettingsViewModel(settings, _repository, usedUrls);

        var dialogService = GetService<IDialogService>();

        var commands = new[]
        {
            new UICommand
            {
                // The OK button runs the dialog's OkCommand. Any result other than OK, such as
                // Cancel or closing the dialog, makes this method return false.
                Id = MessageBoxResult.OK,
                Caption = isNew
                    ? Strings.AddButton
                    : Strings.EditButton,
                Command = parameters.OkCommand,
                IsDefault = true
            },
            new UICommand
            {
                Id = MessageBoxResult.Cancel,
                Caption = Strings.CancelButton,
                IsCancel = true
            }
        };

        var dialogResult = ViewExtension.GetMessageBoxResult(
            dialogService.ShowDialog(commands, isNew
                    ? Strings.AddNewsFeed
                    : Strings.EditNewsFeed,
                typeof(ButtonEditView).GetViewKey(),
                parameters,
                null,
                this),
            MessageBoxResult.None) == MessageBoxResult.OK;
        return dialogResult;
    }

    #endregion
}
