/*
 * Code-behind for a replay player view that sends view-model notifications and mouse events to one
 * shared flyout, MessageFlyout. Hovering an element either opens the flyout at once or schedules
 * it after a delay. In both cases OnMouseOverChanged is attached to that element's IsMouseOver, so
 * leaving the element closes the flyout and cancels a pending delayed show through showFlyoutCts.
 * Changes to the view model's ReplayInfoMessage reopen the flyout on the message's target, and
 * CurrentState changes switch the progress bar style. The rendered width decides the layout
 * orientation.
 */
namespace ChartPanels;

using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Flyout;
using BRARIVIA.Platform.DataFeedManager.Replay;
using BRARIVIA.Platform.ViewModels.ReplayPlayer;
using Utils.Common;

/// <summary>
/// Player.xaml 的交互逻辑
/// </summary>
internal sealed partial class ReplayPlayerView
{
    /// <summary>
    /// Shared descriptor used to attach and detach OnMouseOverChanged per element; the handler
    /// detaches itself once the mouse leaves that element.
    /// </summary>
    private readonly DependencyPropertyDescriptor mouseOverDescriptor = DependencyPropertyDescriptor
        .FromProperty(IsMouseOverProperty, typeof(UIElement));
    /// <summary>
    /// Token of the latest pending delayed show; a newer hover cancels it, and so does
    /// OnMouseOverChanged when the mouse leaves.
    /// </summary>
    private CancellationTokenSource? showFlyoutCts = null;

    public ReplayPlayerView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// Moves the PropertyChanged subscription from the old view model to the new one, so a replaced
    /// DataContext stops driving this view.
    /// </summary>
    private void OnDataContextChanged(object d, System.Windows.DependencyPropertyChangedEventArgs s)
    {
        if (s.OldValue is ReplayPlayerViewModel oldViewModel)
            oldViewModel.PropertyChanged -= ViewModelOnPropertyChanged;

        if (s.NewValue is ReplayPlayerViewModel newViewModel)
            newViewModel.PropertyChanged += ViewModelOnPropertyChanged;
    }

    private void ViewModelOnPropertyChanged(object? d, System.ComponentModel.PropertyChangedEventArgs s)
    {
        // The cast relies on only ReplayPlayerViewModel instances being subscribed, which
        // OnDataContextChanged ensures.
        var vm = (ReplayPlayerViewModel)d!;
        switch (s.PropertyName)
        {
            case nameof(ReplayPlayerViewModel.CurrentState):
                HandleState(vm);
                break;
            case nameof(ReplayPlayerViewModel.ReplayInfoMessage):
                HandleReplayMessage(vm);
                break;
        }
    }

    /// <summary>
    /// Waits 500 ms before showing the description of the editor's value. If the mouse leaves
    /// within that time, OnMouseOverChanged cancels the delay and nothing is shown; the
    /// OperationCanceledException is swallowed.
    /// </summary>
    private async void ShowDescriptionFlyout(object d, MouseEventArgs s)
    {
        var edit = (BaseEdit)d;

        if (edit.EditValue is not ReplayMarketDataTypes e)
            return;

        var desc = e.GetDescription();

        if (desc is null)
            return;

        CancellationTokenSource? cts = null;
        try
        {
            // The leave handler is attached before the wait so that leaving during the delay can
            // cancel it.
            mouseOverDescriptor.AddValueChanged(edit, OnMouseOverChanged);
            // Cancels an earlier pending show so that only the latest hover can open the flyout.
            showFlyoutCts?.Cancel();
            showFlyoutCts = cts = new CancellationTokenSource();
            await Task.Delay(500, cts.Token);

            MessageFlyout.HorizontalAlignment = HorizontalAlignment.Right;

            if (MessageFlyout.Settings is FlyoutSettings settings)
                settings.IndicatorHorizontalAlignment = HorizontalAlignment.Right;

            ShowFlyout(edit, new MessageDialogInfo(MessageBoxImage.Information, desc, edit));
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            // Runs on both completion and cancellation; the field is reset to null only when no
            // newer hover has replaced it.
            cts?.Dispose();
            if (showFlyoutCts == cts)
                showFlyoutCts = null;
        }
    }

    /// <summary>
    /// While the flyout is open, this swaps its text to the description of the newly chosen type.
    /// </summary>
    private void OnMarketDataTypeChanged(object d, EditValueChangedEventArgs s)
    {
        if (s.NewValue is ReplayMarketDataTypes type)
            ChangeShowedInformation(type);
    }

    /// <summary>
    /// Shows the element's Tag above the element; the leave handler closes the flyout when the
    /// mouse moves away.
    /// </summary>
    private void ShowFlyout(object d, MouseEventArgs s)
    {
        var element = (FrameworkElement)d;

        mouseOverDescriptor.AddValueChanged(element, OnMouseOverChanged);
        MessageFlyout.Content = element.Tag;

        MessageFlyout.PlacementTarget = element;
        var set = MessageFlyout.Settings as FlyoutSettings;
        if (set is not null)
        {
            set.IndicatorVerticalAlignment = VerticalAlignment.Center;
            set.Placement = FlyoutPlacement.Top;
        }

        MessageFlyout.UpdateLocation();
        MessageFlyout.IsOpen = true;
    }

    /// <summary>
    /// Does not open the flyout itself: it sets an error message on the view model, and the
    /// resulting PropertyChanged reaches HandleReplayMessage, which shows the message at this
    /// element.
    /// </summary>
    private void ShowFlyout2(object d, MouseEventArgs s)
    {
        if (DataContext is not ReplayPlayerViewModel vm
            || d is not FrameworkElement element)
            return;

        vm.ReplayInfoMessage = new(MessageBoxImage.Error, element.Tag?.ToString() ?? string.Empty, element);
    }

    private void OnSelected(object d, RoutedEventArgs s)
    {
        // Only items whose data context is an EnumMemberInfo with a ReplayMarketDataTypes Id are
        // handled.
        if (d is not ComboBoxEditItem {DataContext: EnumMemberInfo {Id: ReplayMarketDataTypes tt}})
            return;

        ChangeShowedInformation(tt);
    }

    private void ChangeShowedInformation(ReplayMarketDataTypes d)
    {
        // Only an already open flyout is updated. The location is recomputed at Background
        // priority, after the new content can be laid out.
        if (!MessageFlyout.ActualIsOpen)
            return;

        var desc = d.GetDescription();

        if (desc is null)
            return;

        MessageFlyout.Content = new MessageDialogInfo(MessageBoxImage.Information, desc, null);

        Dispatcher.BeginInvoke(() => { MessageFlyout.UpdateLocation(); }, DispatcherPriority.Background);
    }

    private void ShowFlyout(UIElement d, MessageDialogInfo s)
    {
        MessageFlyout.Content = s;
        MessageFlyout.PlacementTarget = d;
        // The flyout is closed first and reopened in a later dispatcher callback after
        // UpdateLocation, so an open flyout is shown again at the new target.
        MessageFlyout.IsOpen = false;

        Dispatcher.BeginInvoke(() =>
        {
            MessageFlyout.UpdateLocation();
            MessageFlyout.IsOpen = true;
        });
    }

    private void HandleReplayMessage(ReplayPlayerViewModel viewModel)
    {
        if (viewModel.ReplayInfoMessage is not { } message)
            return;

        // Falls back to replayInfoButton when the message's Tag is not a UIElement.
        var target = viewModel.ReplayInfoMessage?.Tag as UIElement ?? replayInfoButton;

        MessageFlyout.HorizontalAlignment = HorizontalAlignment.Center;

        if (MessageFlyout.Settings is FlyoutSettings settings)
            settings.IndicatorHorizontalAlignment = HorizontalAlignment.Center;

        // Removing before adding stops repeated messages for the same target from stacking
        // subscriptions.
        mouseOverDescriptor.RemoveValueChanged(target, OnMouseOverChanged);
        mouseOverDescriptor.AddValueChanged(target, OnMouseOverChanged);

        ShowFlyout(target, message);
    }

    /// <summary>
    /// Entering does nothing. Leaving detaches the handler, cancels any pending delayed show and
    /// closes the flyout.
    /// </summary>
    private void OnMouseOverChanged(object? d, EventArgs s)
    {
        var element = (UIElement)d!;
        if (element.IsMouseOver)
            return;

        mouseOverDescriptor.RemoveValueChanged(element, OnMouseOverChanged);
        showFlyoutCts?.Cancel();
        MessageFlyout.IsOpen = false;
    }

    private void OnReplayInfoMouseEnter(object d, MouseEventArgs s)
    {
        // Validation runs again on hover only while the view model already reports errors.
        if (DataContext is not ReplayPlayerViewModel viewModel || !viewModel.HasErrors)
            return;

        viewModel.ValidateReplayParameters(d, false, false, false, false);
    }

    private void HandleState(ReplayPlayerViewModel viewModel)
    {
        // A marquee style is used while modules load; otherwise the bar uses the normal style.
        loadProgressBar.StyleSettings = viewModel.CurrentState == 
                                    ReplayPlayerStates.LoadingModules
            ? new ProgressBarMarqueeStyleSettings
            {
                AccelerateRatio = 3
            }
            : new ProgressBarStyleSettings();
    }

    private void OnDateValueChanged(object d, EditValueChangedEventArgs s)
    {
        var b = (DateEdit)d;

        // Changes are ignored while the editor is hidden.
        if (!b.IsVisible)
            return;

        if (DataContext is not ReplayPlayerViewModel viewModel
            || viewModel.MaxHistoryDepth is not { } depth)
            return;

        if (s.NewValue is not DateTime d1)
            return;

        var dateNow = DateTime.Now.Date;
        // Measured from yesterday. For example, with depth 5 and today as day 10, picking day 4
        // gives 9 − 4 = 5 ≥ 5, so the message is shown; picking day 5 gives 4 and no message.
        if ((dateNow.AddDays(-1) - d1).TotalDays >= depth)
            viewModel.ShowHistoryDepthMessage(b);
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo d)
    {
        base.OnRenderSizeChanged(d);

        // Separate thresholds apply: at a width of 350 the main group is vertical and the history
        // group is horizontal.
        mainLayoutGroup.Orientation =
            (d.NewSize.Width > 420 ? Orientation.Horizontal : Orientation.Vertical);

        historyLayoutGroup.Orientation =
            (d.NewSize.Width > 300 ? Orientation.Horizontal : Orientation.Vertical);
    }
}
