/*
 * Supplies an items control with one expanded logger node, built off the UI thread on first
 * initialisation. InitializeAsync builds the array inside Task.Run and assigns it to ItemsSource,
 * whose setter raises change notification through SetValue. After that it sets IsInitialized, so
 * later calls return at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Utils.Common.Logging;
using BRARIVIA.Docking.ViewModels;

sealed class DeferredItemsViewModel : DevExpress.Mvvm.ViewModelBase, ISupportInitializeAsync
{
    readonly Logger _logger;
    IEnumerable<LoggerNodeViewModel> _itemsSource;
    bool _isInitialized;

    /// <exception cref="ArgumentNullException"><paramref name="logger"/> is <see langword="null" />.</exception>
    public DeferredItemsViewModel(Logger logger)
    {
        if (logger == null)
            throw new ArgumentNullException(nameof(logger));

        _logger = logger;
    }

    /// <summary>
    /// Источник данных для <see cref="System.Windows.Controls.ItemsControl"/>'а.
    /// </summary>
    public IEnumerable<LoggerNodeViewModel> ItemsSource
    {
        get => _itemsSource;
        set => SetValue(ref _itemsSource, value, nameof(ItemsSource));
    }

    public bool IsInitialized
    {
        get => _isInitialized;
        private set => _isInitialized = value;
    }

    /// <inheritdoc/>
    public async Task InitializeAsync()
    {
        if (IsInitialized)
            return;

        ItemsSource = await Task.Run(CreateItems);

        // This line runs only after ItemsSource is assigned. If CreateItems throws, the flag stays
        // false and a later call builds the items again.
        IsInitialized = true;
    }

    LoggerNodeViewModel[] CreateItems()
    {
        return new LoggerNodeViewModel[1]
        {
            new LoggerNodeViewModel(_logger) { IsExpanded = true },
        };
    }
}
