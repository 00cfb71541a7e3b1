/*
 * Tracks the layouts of the session's active workspace and which one is selected. When the session
 * reports a loaded workspace, ActiveWorkspace moves its handlers to that workspace and takes its
 * LayoutsSource and CurrentLayout as ItemsSource and SelectedItem. A selection reaches the
 * workspace only through ChangeCurrentLayout, while a change to the workspace's CurrentLayout
 * updates the selection without going back to the workspace. Next and Previous step through
 * ItemsSource in a loop, and messenger drag messages restore the selection held when the drag
 * began.
 */
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Localization;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BRARIVIA.Docking.ViewModels.Layouts
{
    [System.Runtime.InteropServices.GuidAttribute("633052AE-095A-4E41-811C-089CE56FA193")]
    public class LayoutsListViewModel : LoggerSourceViewModelBase
    {
        private readonly ISession _session;

        private readonly IPanelViewModel _panelViewModel;

        private LayoutViewModel _dragItem;

        private WorkspaceViewModel _activeWorkspace;

        private ObservableCollection<LayoutViewModel> _itemsSource;

        private LayoutViewModel _selectedItem;

        /// <summary>
        /// Raised after each change to a non-null selection; clearing the selection refreshes the
        /// commands but does not raise it.
        /// </summary>
        public event System.EventHandler ResetBeginSelectionChanged;

        private readonly IDelegateCommand _layoutsSettingsCommand;

        private readonly IDelegateCommand _nextCommand;

        private readonly IDelegateCommand _previousCommand;

        public LayoutsListViewModel(
            ISession session,
            IMessenger messenger, IPanelViewModel panelViewModel)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            if (messenger == null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }

            _session = session;
            _panelViewModel = panelViewModel;

            // ActiveWorkspace stays null until the session raises ActiveWorkspaceLoaded, since the
            // constructor does not read the session's current workspace.
            _session.ActiveWorkspaceLoaded += SessionOnActiveWorkspaceLoaded;

            // The drag start records SelectedItem at that moment, so the drop restores that layout
            // even if the selection moved during the drag.
            messenger.Register<StartDragLayoutMessage>(this, x => { _dragItem = SelectedItem; });
            messenger.Register<DroppedLayoutMessage>(this, DropMessageHandler);

            _panelViewModel.PropertyChanged += _panelViewModel_PropertyChanged;

            // CanExecute is requeried only where RaiseCanExecuteChanged is called: the settings
            // command when the panel's CanSettings changes, and next and previous when the
            // selection changes.
            _layoutsSettingsCommand = new DelegateCommand(OnLayoutsSettings, CanLayoutsSettings);
            _nextCommand = new DelegateCommand(NextLayouts, CanNextLayouts);
            _previousCommand = new DelegateCommand(PreviousLayouts, () => SelectedItem != null);
        }

        private void _panelViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == (nameof(IPanelViewModel.CanSettings)))
            {
                LayoutsSettingsCommand.RaiseCanExecuteChanged();
            }
        }

        public ObservableCollection<LayoutViewModel> ItemsSource
        {
            get => _itemsSource;
            set => SetValue(ref _itemsSource, value);
        }

        public LayoutViewModel SelectedItem
        {
            get => _selectedItem;
            // SelectedItemOnChanged runs only when SetValue stores a different item, so
            // reassigning the current item neither refreshes the commands nor raises
            // ResetBeginSelectionChanged.
            set => SetValue(ref _selectedItem, value, () => SelectedItemOnChanged(value));
        }

        public WorkspaceViewModel ActiveWorkspace
        {
            get => _activeWorkspace;
            set
            {
                if (this._activeWorkspace == value)
                {
                    return;
                }

                var oldIs = _activeWorkspace;

                _activeWorkspace = value;

                // The change is announced before the handlers move, so listeners already see the
                // new workspace while ItemsSource and SelectedItem still hold the old one's
                // values.
                RaisePropertyChanged(nameof(ActiveWorkspace));

                WorkspaceViewModelChanged(oldIs, value);
            }
        }

        public void ChangeCurrentLayout()
        {
            var ws = ActiveWorkspace;

            if (ws == null)
            {
                return;
            }

            // The handler is detached while CurrentLayout is written, so the workspace's own
            // change notification does not come back into this list; it is attached again right
            // after.
            ws.PropertyChanged -= OnWorkspaceCurrentLayoutPropertyChanged;

            ws.CurrentLayout = _selectedItem;

            ws.PropertyChanged += OnWorkspaceCurrentLayoutPropertyChanged;
        }

        private void SessionOnActiveWorkspaceLoaded(object sender, System.EventArgs e)
        {
            ActiveWorkspace = _session.ActiveWorkspace;
        }

        private void SelectedItemOnChanged(LayoutViewModel value)
        {
            NextCommand.RaiseCanExecuteChanged();
            PreviousCommand.RaiseCanExecuteChanged();

            if (value == null)
            {
                return;
            }

            ResetBeginSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void WorkspaceViewModelChanged(WorkspaceViewModel oldValue, WorkspaceViewModel newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= OnWorkspaceCurrentLayoutPropertyChanged;
            }

            // With no new workspace, ItemsSource and SelectedItem keep the previous workspace's
            // values.
            if (newValue == null)
            {
                return;
            }

            ItemsSource = newValue.LayoutsSource;
            SelectedItem = newValue.CurrentLayout;

            // Subscribing after the assignments means filling ItemsSource and SelectedItem does
            // not trigger this handler.
            newValue.PropertyChanged += OnWorkspaceCurrentLayoutPropertyChanged;
        }

        private void DropMessageHandler(DroppedLayoutMessage _)
        {
            SelectedItem = _dragItem;
        }

        private void OnWorkspaceCurrentLayoutPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(WorkspaceViewModel.CurrentLayout))
            {
                // The field is written directly, so NextCommand and PreviousCommand are not
                // requeried and ResetBeginSelectionChanged is not raised; only the SelectedItem
                // change is announced.
                _selectedItem = ActiveWorkspace?.CurrentLayout;

                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        public IDelegateCommand LayoutsSettingsCommand => _layoutsSettingsCommand;

        private bool CanLayoutsSettings()
        {
            return _panelViewModel.CanSettings;
        }

        private void OnLayoutsSettings()
        {
            GetService<IDocumentManagerService>()
                .ShowLayoutsSettings(this);
        }

        public IDelegateCommand NextCommand => _nextCommand;

        private bool CanNextLayouts()
        {
            return SelectedItem != null;
        }

        private void NextLayouts()
        {
            // A null ItemsSource gives -1 for both values, and a selection missing from the list
            // gives index -1, so the guard below turns both cases into no action; the is var
            // patterns always match and only name the values.
            if ((ItemsSource?.IndexOf(SelectedItem) ?? -1) is var index
                && (ItemsSource?.Count ?? -1) is var count)
            {
                if (index < 0 || count < 0)
                {
                    return;
                }

                // Wraps to the start: with 4 items, index 3 gives 3 + 1 = 4 >= 4, so it becomes 0,
                // while index 1 becomes 2.
                index = (index + 1) >= count
                    ? 0
                    : index + 1;

                SelectedItem = ItemsSource[index];
            }
        }

        public IDelegateCommand PreviousCommand => _previousCommand;

        private void PreviousLayouts()
        {
            if ((ItemsSource?.IndexOf(SelectedItem) ?? -1) is var index
                && (ItemsSource?.Count ?? -1) is var count)
            {
                if ( index < 0 || count < 0)
                {
                    return;
                }

                // Wraps to the end: with 4 items, index 0 gives 0 - 1 < 0, so it becomes 3, while
                // index 2 becomes 1.
                index = (index - 1) < 0
                    ? count - 1
                    : index - 1;

                SelectedItem = ItemsSource[index];
            }
        }
    }
}
