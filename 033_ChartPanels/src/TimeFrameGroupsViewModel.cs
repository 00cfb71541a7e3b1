/*
 * Backs a dialog for editing the ordered time frame groups and the periods in each group. The
 * constructor clones every group of the given TimeFrameViewModel into AvaliableTimeFramesSource.
 * All move, add, edit and delete commands work on that copy and on SelectedTimeFrameGroup. Apply
 * replaces the source model's groups with the copy, calls InvokeOnChanged and closes the window,
 * while Reset All writes defaults into the source model at once and copies them again. Period
 * commands take the period as their parameter and act within the selected group.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SyveFen;
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;

public sealed class TimeFrameGroupsViewModel : ViewModelBase, IWithDefaultDialogSize
{
    /// <summary>
    /// Source model, read when copying and written only by Apply and Reset All.
    /// </summary>
    private readonly TimeFrameViewModel _viewModel;

    public TimeFrameGroupsViewModel(TimeFrameViewModel viewModel)
    {
        _viewModel = viewModel;
        ResetData();

        DefaultDialogSize = new Size(500, 400);
    }

    /// <summary>
    /// Working copy shown in the dialog, which ResetData replaces as a whole with a new collection
    /// instance.
    /// </summary>
    public ObservableCollection<TimeFrameGroup> AvaliableTimeFramesSource { get => GetProperty(() => AvaliableTimeFramesSource); set => SetProperty(() => AvaliableTimeFramesSource, value); }

    public TimeFrameGroup SelectedTimeFrameGroup { get => GetProperty(() => SelectedTimeFrameGroup); set => SetProperty(() => SelectedTimeFrameGroup, value); }

    public Size DefaultDialogSize { get => GetProperty(() => DefaultDialogSize); set => SetProperty(() => DefaultDialogSize, value); }

    /// <summary>
    /// Turns a group's chart type into dialog title text through the TypeDescriptor converter for
    /// ChartPeriod.
    /// </summary>
    private string ConvertChartPeriodToString(ChartPeriod period) => TypeDescriptor.GetConverter(typeof(ChartPeriod)).ConvertToString(period);

    /// <summary>
    /// Clones each group so that edits made in the dialog stay off the source model until Apply
    /// copies them back.
    /// </summary>
    private void ResetData() => AvaliableTimeFramesSource = new(_viewModel.TimeFrames.Select(t => t.Clone()));

    #region Buttons

    public ICommand ApplyCommand { get => new DelegateCommand(() =>
    {
        // Clears first so the working copy replaces the old groups rather than adding to them,
        // then notifies listeners before the window closes.
        _viewModel.TimeFrames.Clear();
        CollectionExtensions2.AddDistinct<TimeFrameGroup>(_viewModel.TimeFrames, AvaliableTimeFramesSource);
        _viewModel.InvokeOnChanged();

        GetService<ICurrentWindowService>().Close();
    }, CanExecuteApplyCommand); }

    private static bool CanExecuteApplyCommand()
    {
        return true;
    }

    public ICommand ResetAllCommand { get => new DelegateCommand(() =>
    {
        // Defaults go into the source model at once, without Apply, and ResetData then copies them
        // again so the dialog shows the same values.
        _viewModel.SetDefaultValues();
        ResetData();
        _viewModel.InvokeOnChanged();
    }); }

    public ICommand UpGroupCommand { get => new DelegateCommand(UpGroupRun, UpGroupCanExecute); }

    private bool UpGroupCanExecute()
    {
        var selectedItem = SelectedTimeFrameGroup;
        // IndexOf gives -1 for an item not in the list and 0 for the first item, so both fail;
        // with the item at index 2, UpGroupRun moves it to 1.
        return selectedItem != null && AvaliableTimeFramesSource.IndexOf(selectedItem) > 0;
    }

    private void UpGroupRun()
    {
        var selectedItem = SelectedTimeFrameGroup;
        int index = AvaliableTimeFramesSource.IndexOf(selectedItem);

        AvaliableTimeFramesSource.Move(index, index - 1);
    }

    public ICommand DownGroupCommand { get => new DelegateCommand(DownGroupRun, DownGroupCanExecute); }

    private bool DownGroupCanExecute()
    {
        var selectedItem = SelectedTimeFrameGroup;
        // With 3 groups, index 2 is last and fails 2 < 2; index 1 passes and DownGroupRun moves it
        // to 2.
        return selectedItem != null && AvaliableTimeFramesSource.IndexOf(selectedItem) >= 0 && AvaliableTimeFramesSource.IndexOf(selectedItem) < (AvaliableTimeFramesSource.Count - 1);
    }

    private void DownGroupRun()
    {
        var selectedItem = SelectedTimeFrameGroup;
        int index = AvaliableTimeFramesSource.IndexOf(selectedItem);

        AvaliableTimeFramesSource.Move(index, index + 1);
    }

    public ICommand AddPeriodCommand { get => new DelegateCommand(AddPeriodRun, AddPeriodCanExecute); }

    private bool AddPeriodCanExecute() => SelectedTimeFrameGroup != null;

    private void AddPeriodRun()
    {           
        // Relies on AddPeriodCanExecute for a non-null group.
        var group = SelectedTimeFrameGroup;
        var defaultValue = group.GetDefaultTimeFrameValue();

        var buttons = new[]
        {
               new UICommand()
               {
                   Id = MessageBoxResult.OK,
                   Caption = Strings.AddButton,
                   IsDefault = true
               },
               new UICommand()
               {
                   Id = MessageBoxResult.Cancel,
                   Caption = Strings.CancelButton,
                   IsCancel = true
               }
        };
        // The new default value is the dialog's view model, so the dialog edits it in place; it
        // joins the group only when the returned command is the default Add button, and Cancel or
        // a null result discards it.
        var dialogViewModel = this.GetService<IDialogService>().ShowDialog(buttons, ConvertChartPeriodToString(group.ChartType), IoCExtension.GetViewKey(typeof(StatusView)), defaultValue, null, this);
        if (dialogViewModel?.IsDefault != true)
            return;

        group.TimeFrameValues.Add(defaultValue);
    }

    public ICommand UpPeriodCommand { get => new DelegateCommand<BaseTimeFrameValue>(UpPeriodRun, UpPeriodCanExecute); }

    private bool UpPeriodCanExecute(BaseTimeFrameValue timeFrame)
    {
        var selectedItem = SelectedTimeFrameGroup;
        // An index of 0 or -1 fails, so Move never gets a negative target.
        return selectedItem != null && timeFrame != null && selectedItem.TimeFrameValues.IndexOf(timeFrame) > 0;
    }

    private void UpPeriodRun(BaseTimeFrameValue timeFrame)
    {
        var selectedItem = SelectedTimeFrameGroup;
        int index = selectedItem.TimeFrameValues.IndexOf(timeFrame);

        selectedItem.TimeFrameValues.Move(index, index - 1);
    }

    public ICommand DownPeriodCommand { get => new DelegateCommand<BaseTimeFrameValue>(DownPeriodRun, DownPeriodCanExecute); }

    private bool DownPeriodCanExecute(BaseTimeFrameValue timeFrame)
    {
        var selectedItem = SelectedTimeFrameGroup;
        // A period from another group gives -1 here, which fails this check, so Move is never
        // called with -1.
        return selectedItem != null && timeFrame != null && selectedItem.TimeFrameValues.IndexOf(timeFrame) >= 0 && selectedItem.TimeFrameValues.IndexOf(timeFrame) < (selectedItem.TimeFrameValues.Count - 1);
    }

    private void DownPeriodRun(BaseTimeFrameValue timeFrame)
    {
        var selectedItem = SelectedTimeFrameGroup;
        int index = selectedItem.TimeFrameValues.IndexOf(timeFrame);

        selectedItem.TimeFrameValues.Move(index, index + 1);
    }

    public ICommand SettingsPeriodCommand { get => new DelegateCommand<BaseTimeFrameValue>(SettingsPeriodRun); }
    private void SettingsPeriodRun(BaseTimeFrameValue timeFrame)
    {
        var group = SelectedTimeFrameGroup;
        if (timeFrame == null || group == null)
            return;

        // The dialog edits a clone, so Cancel leaves the period unchanged.
        var clone = timeFrame.Clone();

        var buttons = new[]
        {
               new UICommand()
               {
                   Id = MessageBoxResult.OK,
                   Caption = Strings.OKButton,
                   IsDefault = true
               },
               new UICommand()
               {
                   Id = MessageBoxResult.Cancel,
                   Caption = Strings.CancelButton,
                   IsCancel = true
               }
        };
        var dialogViewModel = this.GetService<IDialogService>().ShowDialog(buttons, ConvertChartPeriodToString(group.ChartType), IoCExtension.GetViewKey(typeof(StatusView)), clone, null, this);
        if (dialogViewModel?.IsDefault != true)
            return;

        // On OK, each public property of the period's runtime type is copied from the clone back
        // into the original, so the object in TimeFrameValues keeps its identity while taking the
        // new values.
        foreach (var property in timeFrame.GetType().GetProperties())
        {
            var value = property.GetValue(clone);
            property.SetValue(timeFrame, value);
        }
    }


    public ICommand DeletePeriodCommand { get => new DelegateCommand<BaseTimeFrameValue>(DeletePeriodRun); }

    private void DeletePeriodRun(BaseTimeFrameValue timeFrame)
    {
        var selectedItem = SelectedTimeFrameGroup;
        if (timeFrame == null || selectedItem == null)
            return;

        // Remove returns false and changes nothing if the period is not in the selected group.
        selectedItem.TimeFrameValues.Remove(timeFrame);
    }
    #endregion
}
