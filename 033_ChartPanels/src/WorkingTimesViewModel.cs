/*
 * Edits a list of WorkingTime models. Each model is wrapped in a WorkingTimeViewModel whose parent
 * view model is set to this instance. Add and Delete change the observable list and the selection.
 * Ok does nothing itself, and it is only enabled while every item passes validation.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

internal sealed class WorkingTimesViewModel : ViewModelBase
{
    public WorkingTimesViewModel(
        System.Collections.Generic.IEnumerable<WorkingTime> d)
    {
        if (d == null)
            throw new ArgumentNullException("Initial models");

        AddCommand = new DelegateCommand(Add);
        // Delete is enabled only while an item is selected.
        DeleteCommand = new DelegateCommand(Delete, () => SelectedItem != null);
        // A null ItemsSource makes the expression null, which compares as false. An empty list
        // passes, because All is true on an empty sequence.
        OkCommand = new DelegateCommand(Ok, () => ItemsSource?.All(i => ValidationExtensions2.IsValidObject(i, true)) == true);

        ItemsSource = new ObservableCollection<WorkingTimeViewModel>(d.Select(WorkingTimeToViewModel));
        // Empty input leaves SelectedItem null, which disables Delete.
        SelectedItem = ItemsSource.FirstOrDefault();
    }

    public ObservableCollection<WorkingTimeViewModel> ItemsSource { get => GetProperty(() => ItemsSource); set => SetProperty(() => ItemsSource, value); }
    public WorkingTimeViewModel SelectedItem { get => GetProperty(() => SelectedItem); set => SetProperty(() => SelectedItem, value); }

    private WorkingTimeViewModel WorkingTimeToViewModel(WorkingTime d)
    {
        return new WorkingTimeViewModel { Model = d }.SetParentViewModel(this);
    }

    public ICommand AddCommand { get; }
    private void Add()
    {
        var workingTime = WorkingTimeToViewModel(new WorkingTime());
        ItemsSource.Add(workingTime);
        // The new item becomes selected, so Delete applies to it right away.
        SelectedItem = workingTime;
    }

    public ICommand DeleteCommand { get; }
    private void Delete() => ItemsSource.Remove(SelectedItem);

    public ICommand OkCommand { get; }
    private void Ok() { }
}
