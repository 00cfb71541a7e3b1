/*
 * Keeps a tree grid of available indicators, a list of added indicators and a property grid in
 * step with an IndicatorsViewModel taken from the DataContext. A selection change in either
 * control records its source and item and restarts a 100 ms timer, whose tick writes the last
 * choice into the view model and decides whether the loading overlay is shown. The view model's
 * PropertyChanged notifications flow back the other way: they move the control selections, lock
 * the overlay while busy and load the selected object into the property grid. Double-clicks add or
 * delete indicators through the view model's commands. Selection events are ignored until OnLoaded
 * has refreshed the view model and set _isLoaded, and OnUnloaded clears all selections and resets
 * that flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using DevExpress.Xpf.PropertyGrid;

namespace ChartPanels;

/// <summary>
/// Interaction logic for ExpertSetupWindow.xaml
/// </summary>
[Guid("B0FF80DB-73A3-4D24-83B2-93FE1C3430B7")]
internal sealed partial class IndicatorSelector : UserControl
{
    /// <summary>
    /// Debounce timer created disabled. Each selection change restarts it, and its tick, at Input
    /// priority on this control's dispatcher, commits only the last pending change.
    /// </summary>
    private readonly DispatcherTimer _updateDelayTimer;
    /// <summary>
    /// Time since the previous selection change; UpdateUiCache reads and restarts it to detect
    /// rapid bursts of changes.
    /// </summary>
    private readonly Stopwatch _updateDelay = Stopwatch.StartNew();

    /// <summary>
    /// Control that produced the pending change; reset to None after each tick, and a tick with
    /// None changes no selection.
    /// </summary>
    private SelectionSource _itemChanged;
    private object _itemChangedItem;
    private bool _isLoaded;
    /// <summary>
    /// Background operation queued by ShowIndicatorPropertyGrid; a grid double-click awaits it
    /// before reading SelectedObject.
    /// </summary>
    private DispatcherOperation _resultUpdateOperation;
    /// <summary>
    /// Full paths of property grid categories already expanded once for the current object; cleared
    /// whenever a new object is shown.
    /// </summary>
    private readonly HashSet<string> _expanded = new();
    private IndicatorsViewModel _viewModel;

    public IndicatorSelector()
    {
        InitializeComponent();

        ItemGrid.SelectedItemChanged += OnGridSelectedItemChanged;
        IndicatorList.SelectedIndexChanged += OnListSelectedIndexChanged;

        _updateDelayTimer =
            new DispatcherTimer(
                TimeSpan.FromMilliseconds(100),
                DispatcherPriority.Input,
                UpdateDelayTimerOnTick,
                base.Dispatcher) {IsEnabled = false};

        DataContextChanged += OnDataContextChanged;
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// Inherited flag: when it is true on the element under the mouse, or inherited from an
    /// ancestor, a double-click on an added indicator does not delete it.
    /// </summary>
    public static readonly DependencyProperty SkipDoubleClickProperty =
        DependencyProperty.RegisterAttached("SkipDoubleClick", typeof(bool), typeof(IndicatorSelector),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.Inherits));

    public static void SetSkipDoubleClick(DependencyObject d, bool s)
    {
        d.SetValue(SkipDoubleClickProperty, s);
    }

    public static bool GetSkipDoubleClick(DependencyObject d)
    {
        return (bool)d.GetValue(SkipDoubleClickProperty);
    }

    private void OnUnloaded(object d, RoutedEventArgs s)
    {
        if (_viewModel != null)
        {
            _viewModel.SelectedAvailableIndicator = null;
            _viewModel.SelectedIndicator = null;
            _viewModel.SelectedObject = null;
        }

        ItemGrid.SelectedItem = null;
        IndicatorList.SelectedItem = null;
            
        _updateDelayTimer.Stop();
        _isLoaded = false;
        LoadingOverlay.IsSplashScreenShown = false;

    }

    /// <summary>
    /// If there is no view model, nothing runs and _isLoaded stays false, so selection events stay
    /// ignored. The timer is stopped before and after the awaited refresh, and _isLoaded is set
    /// last, so the selection chosen here is not treated as a user change.
    /// </summary>
    private async void OnLoaded(object d, RoutedEventArgs s)
    {
        _updateDelayTimer.Stop();

        if (_viewModel != null)
        {
            _expanded.Clear();                
            await _viewModel.RefreshAsync();

            if (_viewModel.SelectedIndicator != null)
            {
                ItemGrid.SelectedItem = null;
            }
            else
            {
                ItemGrid.SelectedItem = _viewModel.AvailableIndicatorsSource.FirstOrDefault();
                IndicatorList.SelectedItem = null;
            }

            _updateDelayTimer.Stop();

            LoadingOverlay.IsSplashScreenShown = false;

            SearchBox.MoveFocus(new(FocusNavigationDirection.First));

            _isLoaded = true;
        }
    }

    private void OnDataContextChanged(object d, DependencyPropertyChangedEventArgs s)
    {
        if (_viewModel != null)
        {
            _viewModel.PropertyChanged -= ViewModelPropertyChanged;
        }

        // Hard cast, so a DataContext of any other non-null type throws InvalidCastException.
        _viewModel = (IndicatorsViewModel) s.NewValue;

        if (_viewModel != null)
        {
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
        }
    }

    private void ViewModelPropertyChanged(object d, PropertyChangedEventArgs s)
    {
        switch (s.PropertyName)
        {
            case nameof(IndicatorsViewModel.SelectedObject):
                ShowIndicatorPropertyGrid();
                break;

            case nameof(IndicatorsViewModel.SelectedIndicator):
                OnSelectedSettingsChanged();
                break;

            case nameof(IndicatorsViewModel.IsBusy):
                OnIsBusyChanged();
                break;

            case nameof(IndicatorsViewModel.SelectedAvailableIndicator):
                OnSelectedIndicatorChanged();
                break;
        }
    }

    private void OnIsBusyChanged()
    {
        var shown = _viewModel.IsBusy;

        // While busy the overlay locks fully; otherwise it falls back to the LoadingContent lock
        // and is hidden.
        LoadingOverlay.OwnerLock = shown ? SplashScreenLock.Full : SplashScreenLock.LoadingContent;

        LoadingOverlay.IsSplashScreenShown = shown;
    }

    private void OnSelectedSettingsChanged()
    {
        IndicatorList.SelectedItem = _viewModel.SelectedIndicator;
    }

    private void OnSelectedIndicatorChanged()
    {
        ItemGrid.SelectedItem = _viewModel.SelectedAvailableIndicator;
    }


    /// <summary>
    /// Handler on list items, hence the cast of the sender. Hiding the overlay and stopping the
    /// timer keeps a pending selection from being committed after the delete.
    /// </summary>
    private void DeleteSelectedIndicatorOnMouseDoubleClick(object d, MouseButtonEventArgs s)
    {
        if (s.LeftButton != MouseButtonState.Pressed)
        {
            return;
        }

        if (s.OriginalSource is DependencyObject source && GetSkipDoubleClick(source))
        {
            return;
        }

        var sender = (ListBoxEditItem) d;

        LoadingOverlay.IsSplashScreenShown = false;
        _updateDelayTimer.Stop();

        _viewModel.DeleteCommand.TryExecute(sender.DataContext);

        s.Handled = true;
    }

    /// <summary>
    /// Only a left double-click on a row cell is handled. Double-clicking a row other than the
    /// selected one adds that row; double-clicking the selected row adds the view model's
    /// SelectedObject.
    /// </summary>
    private async void DataControlDoubleClick(object d, RowDoubleClickEventArgs s)
    {
        if (s.ChangedButton == MouseButton.Left)
        {
            var hit = s.HitInfo as TreeListViewHitInfo;
            if (hit == null || !hit.InRowCell) return;

            s.Handled = true;

            _updateDelayTimer.Stop();

            if (_resultUpdateOperation != null)
            {
                await _resultUpdateOperation;
            }

            if (s.Source.GetRowElementByRowHandle(s.HitInfo.RowHandle)?.DataContext is TreeListRowData w)
            {
                var target = w.Row != _viewModel.SelectedAvailableIndicator ? w.Row : _viewModel.SelectedObject;

                _viewModel.AddCommand.TryExecute(target);

                // Target is null, for example on the selected row while SelectedObject is null.
                // The node's expansion is then toggled and the event left unhandled.
                if (target==null)
                {
                    w.Node.IsExpanded = !w.Node.IsExpanded;
                    s.Handled = false;
                    return;
                }
            }

            ItemGrid.SelectedItem = null;
        }
    }

    private void OnGridSelectedItemChanged(object d, SelectedItemChangedEventArgs s)
    {
        if (!VisibilityChanged()) return;

        UpdateUiCache();

        _itemChanged = SelectionSource.DataGrid;
        _itemChangedItem = s.NewItem;
        UpdateViewModel();
    }

    private void OnListSelectedIndexChanged(object d, RoutedEventArgs s)
    {
        if (!VisibilityChanged()) return;

        UpdateUiCache();

        _itemChanged = SelectionSource.ComboBox;
        _itemChangedItem = IndicatorList.SelectedItem;
        UpdateViewModel();
    }

    /// <summary>
    /// True only when the control is loaded and visible and the view model exists with CurrentState
    /// None, so selections the view model sets during a pending change are not sent back to it.
    /// </summary>
    private bool VisibilityChanged()
    {
        if (!_isLoaded || !IsVisible) return false;

        var vm = _viewModel;

        return vm is {CurrentState: PendingChange.None};
    }

    /// <summary>
    /// A change 1 to 100 ms after the previous one counts as a burst. For example, arrowing through
    /// rows every 50 ms collapses the details panel and hides the overlay on each step until the
    /// timer finally fires.
    /// </summary>
    private void UpdateUiCache()
    {
        var ms = _updateDelay.Elapsed.TotalMilliseconds;
        if (ms > 1.0 && ms < 100.0)
        {
            DetailsPanel.Visibility = Visibility.Collapsed;
            LoadingOverlay.IsSplashScreenShown = false;
        }

        _updateDelay.Restart();
    }

    private void UpdateViewModel()
    {
        // Stop then Start restarts the full 100 ms interval, so only the last change of a burst
        // reaches the tick.
        _updateDelayTimer.Stop();
        _updateDelayTimer.Start();
    }

    private void UpdateDelayTimerOnTick(object d, EventArgs s)
    {
        _updateDelayTimer.Stop();

        var oldIsSplashScreenShown = false;

        switch (_itemChanged)
        {
            case SelectionSource.DataGrid:
            {
                var model = _itemChangedItem as TreeNodeViewModel2;

                var oldValue = _viewModel.SelectedObject;
                var newValue = model?.Model;

                // The overlay is shown only if both the selected object and the selected node
                // differ. Reselecting the node already in the view model leaves the overlay
                // hidden.
                oldIsSplashScreenShown =
                    !Equals(oldValue, newValue) &&
                    !Equals(_viewModel.SelectedAvailableIndicator, model);

                _viewModel.SelectedAvailableIndicator = model;
                break;
            }

            case SelectionSource.ComboBox:
                oldIsSplashScreenShown = !Equals(_viewModel.SelectedIndicator, _itemChangedItem);
                _viewModel.SelectedIndicator = _itemChangedItem;
                break;
        }

        LoadingOverlay.IsSplashScreenShown = oldIsSplashScreenShown;
        DetailsPanel.Visibility =
            _viewModel.SelectedObject == null ? Visibility.Collapsed : Visibility.Visible;


        _itemChanged = SelectionSource.None;
    }

    /// <summary>
    /// Clearing _expanded lets every category of the new object auto-expand once. Except while
    /// adding, hiding the overlay is queued at Background priority so it runs after higher-priority
    /// dispatcher work. The operation is kept so a double-click can wait for it.
    /// </summary>
    private async void ShowIndicatorPropertyGrid()
    { 
        _updateDelayTimer.Stop();

        DetailsPanel.Visibility =
            _viewModel.SelectedObject == null ? Visibility.Collapsed : Visibility.Visible;

        _expanded.Clear();

        PropertyEditor.SelectedObject = _viewModel.SelectedObject;
        PropertyGridExtensions.ScrollToTop(PropertyEditor);

        if (_viewModel.CurrentState != PendingChange.Adding)
        {
            _resultUpdateOperation = Dispatcher.BeginInvoke(
                new Action(ResultUpdateOperationOnCompleted),
                DispatcherPriority.Background);
        	
            await _resultUpdateOperation;
            _resultUpdateOperation = null;
        }
    }

    private void ResultUpdateOperationOnCompleted()
    {
        LoadingOverlay.IsSplashScreenShown = false;
    }

    private enum SelectionSource
    {
        None,
        DataGrid,
        ComboBox
    }

    private void PropertyGrid_CustomExpand(object d, CustomExpandEventArgs s)
    {
        // Each category expands automatically only the first time it appears for the current
        // object; later events are left unhandled, so a user's collapse is kept.
        if (s.Row.IsCategory && !_expanded.Contains(s.Row.FullPath))
        {
            _expanded.Add(s.Row.FullPath);
            s.IsExpanded = true;
            s.Handled = true;
        }
    }
}
