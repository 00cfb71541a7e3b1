/*
 * Runs the window that lists saved workspaces and carries out the user's commands on that list:
 * add, clone, switch, delete, rename, export, import, save and edit. WorkspacesSource mirrors the
 * names held by the workspace provider, and each item's IsCurrent marks the session's active
 * workspace. Each command updates the list and the provider itself through paired Save, Delete and
 * Add calls. When the active workspace counts as having open panels, the switching commands first
 * show a closing-workspace dialog. MergeCurrentWorkspaceWithClosingPanels then saves the current
 * workspace, and MergeClosingPanelsWithOpeningWorkspace merges it into the target or loads the
 * target. The workspace is never switched in place: a SetActiveWorkspaceMessage goes out through
 * the messenger, and its receiver does the switch.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using Newtonsoft.Json;
using BRARIVIA.Attributes;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utils.Common;
using Utils.Common.Extensions;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.ViewModels.Workspaces
{
    /// <summary>
    /// View model for the workspaces child window. Commands that read SelectedItem do nothing
    /// useful until OnInitializeAsync has filled the list and chosen a selection.
    /// </summary>
    public class WorkspacesListViewModel : ChildWindowViewModelBase
    {
        #region Data
        /// <summary>
        /// The next three Ids belong to the buttons of the overwrite prompt in ImportWorkspace. The
        /// chosen command's Id is compared with them as a string, and a prompt closed without an
        /// answer counts as SkipCommandId.
        /// </summary>
        private const string OverwriteCommandId = "Overwrite";
        private const string SkipCommandId = "Skip";
        private const string RenameCommandId = "Rename";

        /// <summary>
        /// The active workspace is read again from the session at each call rather than kept in a
        /// field, so every command works on the workspace that is active at that moment.
        /// </summary>
        private readonly ISession session;
        /// <summary>
        /// Persistent store used for names, Get, Save, Delete, Merge, Import, Export and damage
        /// checks. Items in WorkspacesSource are kept in step with it by the calls in this class,
        /// not by the provider.
        /// </summary>
        private readonly IWorkspaceProvider workspaceProvider;
        /// <summary>
        /// Carries every SetActiveWorkspaceMessage sent from here.
        /// </summary>
        private readonly IMessenger messenger;
        /// <summary>
        /// Used only on the old-format import path (filter index 2), both to fill a view model from
        /// a file and to supply its file filter.
        /// </summary>
        private readonly IOldWorkspaceLoader oldWorkspaceLoader;
        /// <summary>
        /// Used only by LoadOldWorkspaceAsync, to build a workspace view model that the old-format
        /// loader can fill.
        /// </summary>
        private readonly IWorkspaceViewModelFactory workspaceFactory;
        private ObservableCollection<UICommand> toolBarItemsSource;
        private ObservableCollection<WorkspaceItemViewModel> workspacesSource;
        private WorkspaceItemViewModel selectedItem;
        private bool isBusy;

        /// <summary>
        /// All commands are created once in the constructor and exposed through read-only
        /// properties.
        /// </summary>
        private readonly ICommand addCommand;
        private readonly ICommand cloneCommand;
        private readonly ICommand setActiveWorkspaceCommand;
        private readonly ICommand deleteCommand;
        private readonly ICommand renameCommand;
        private readonly ICommand exportCommand;
        private readonly ICommand importCommand;
        private readonly ICommand saveCommand;
        private readonly ICommand showEditorCommand;

        #endregion Data

        /// <summary>
        /// Every dependency is required, and a null one throws ArgumentNullException before any
        /// command is built. The list starts empty and is replaced by OnInitializeAsync.
        /// </summary>
        public WorkspacesListViewModel(ISession session, IWorkspaceProvider workspaceProvider, IMessenger messenger, IOldWorkspaceLoader oldWorkspaceLoader, IWorkspaceViewModelFactory workspaceFactory)
        {
            this.session = session ?? throw new ArgumentNullException(nameof(session));
            this.workspaceProvider = workspaceProvider ?? throw new ArgumentNullException(nameof(workspaceProvider));
            this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
            this.oldWorkspaceLoader = oldWorkspaceLoader ?? throw new ArgumentNullException(nameof(oldWorkspaceLoader));
            this.workspaceFactory = workspaceFactory ?? throw new ArgumentNullException(nameof(workspaceFactory));
            // The toolbar holds a single close button, identified by Strings.Icon_Close, with an
            // empty caption and docked to the right.
            this.ToolBarItemsSource = new ObservableCollection<UICommand>(new[]
            {
                new UICommand(Strings.Icon_Close, string.Empty, null, false, false,
                    null, true, System.Windows.Controls.Dock.Right)
            });
            this.WorkspacesSource = new ObservableCollection<WorkspaceItemViewModel>();
            // OnCultureChanged sets this title again so that it follows a change of language.
            this.Title = Localization.Strings.WorkspacesTitle;
            // Every command except Add and Import has a CanExecute that needs a selected item.
            this.showEditorCommand = new DelegateCommand(execute: OnShowEditorExecute, canExecute: CanOnShowEditorCanExecute);
            this.addCommand = new DelegateCommand(OnAddExecute);
            this.cloneCommand = new DelegateCommand(execute: OnCloneExecute, canExecute: CanOnCloneCanExecute);
            this.setActiveWorkspaceCommand = new DelegateCommand(execute: OnSetActiveWorkspaceExecute, canExecute: CanOnSetActiveWorkspaceCanExecute);
            this.deleteCommand = new DelegateCommand(execute: OnDeleteExecute, canExecute: CanOnDeleteCanExecute);
            this.renameCommand = new DelegateCommand(execute: OnRenameExecute, canExecute: CanOnRenameCanExecute);
            this.exportCommand = new DelegateCommand(execute: OnExportExecute, canExecute: CanOnExportCanExecute);
            // Import is an AsyncCommand because the old-format path awaits the loader, while the
            // other commands run synchronously.
            this.importCommand = new AsyncCommand(execute: OnImportExecute, canExecute: CanOnImportCanExecute);
            this.saveCommand = new DelegateCommand(execute: OnSaveExecute, canExecute: CanOnSaveCanExecute);
        }

        #region Props

        public ObservableCollection<UICommand> ToolBarItemsSource
        {
            get => toolBarItemsSource;
            set => SetProperty(ref toolBarItemsSource, value, nameof(ToolBarItemsSource));
        }

        /// <summary>
        /// The whole collection is replaced once in OnInitializeAsync, so the setter raises a
        /// change notification for the view.
        /// </summary>
        public ObservableCollection<WorkspaceItemViewModel> WorkspacesSource
        {
            get => workspacesSource;
            set => SetProperty(ref workspacesSource, value, nameof(WorkspacesSource));
        }

        /// <summary>
        /// Null until initialization picks the current item, and stays null if no listed name
        /// matched the active workspace.
        /// </summary>
        public WorkspaceItemViewModel SelectedItem
        {
            get => selectedItem;
            set => SetProperty(ref selectedItem, value, nameof(SelectedItem));
        }

        /// <summary>
        /// True only while LoadOldWorkspaceAsync runs; its finally block clears it even when
        /// loading throws.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value, nameof(IsBusy));
        }

        #endregion Props


        #region Private methods

        /// <summary>
        /// Used for brand-new names (add, clone and the panel-free input dialogs), so null is
        /// passed as the old name.
        /// </summary>
        private ValidationResult ValidateWorkspaceName(string value)
        {
            return this.ValidateWorkspaceName(value, null);
        }

        /// <summary>
        /// Checks the value against the names now in WorkspacesSource, not against the provider.
        /// The list must therefore be loaded for existing names to be seen. Rename passes the
        /// selected item's name as oldName through ValidateWorkspaceNameBoth.
        /// </summary>
        private ValidationResult ValidateWorkspaceName(string value, string oldName)
        {
            return value.ValidateWorkspaceName(this.WorkspacesSource.Select(a => a.Name), oldName);
        }


        /// <summary>
        /// Deletes from the provider first and then from the list. Only when the removed item was
        /// current does it go further: the old active view model is flagged as default, and a new
        /// blank workspace from the provider is sent as the active one with IsDefault set.
        /// </summary>
        private void RemoveWorkspace(WorkspaceItemViewModel workspaceItemVm)
        {
            LoggerHelper.LogInfo(this, $"Start remove workspace [{workspaceItemVm.Name}] IsCurrectWorkspaceRemoving=[{workspaceItemVm.IsCurrent}]");
            // The active workspace is captured before the delete, so the view model flagged as
            // default is the one that was showing the deleted workspace.
            WorkspaceViewModel workspaceViewModel = this.session.ActiveWorkspace;

            this.workspaceProvider.Delete(workspaceItemVm.Name);
            this.WorkspacesSource.Remove(workspaceItemVm);

            if (!workspaceItemVm.IsCurrent)
            {
                return;
            }
            
            workspaceViewModel.IsDefault = true;
            var workspace = workspaceProvider.CreateNewWorkspace();
            this.messenger.Send(new SetActiveWorkspaceMessage(workspace) { IsDefault = true});
        }

        /// <summary>
        /// Sets each item's IsCurrent to whether its Name equals the target's under string ==, an
        /// ordinal comparison. It then sends the activation message with both flags and brings this
        /// window to the top. Add passes changeOnlyModel true when it reuses a default workspace's
        /// own model.
        /// </summary>
        private void SetActiveWorkspace(WorkspaceSettings workspaceSettings, bool changeOnlyModel, bool isDefault)
        {
            foreach (WorkspaceItemViewModel workspaceItemVm in this.WorkspacesSource)
            {
                workspaceItemVm.IsCurrent = workspaceItemVm.Name == workspaceSettings.Name;
            }

            this.messenger.Send(new SetActiveWorkspaceMessage(workspaceSettings) { ChangeOnlyModel = changeOnlyModel, IsDefault = isDefault });
            // The window service is optional here: without it the message is still sent and only
            // the Top call is skipped.
            this.GetService<ICurrentWindowServiceEx>()?.Top();
        }

        /// <summary>
        /// Overload used for old-format loading. It sends the live view model and leaves IsCurrent
        /// flags alone, because LoadOldWorkspaceAsync sets the target item's flag itself.
        /// </summary>
        private void SetActiveWorkspace(WorkspaceViewModel workspaceViewModel)
        {
            this.messenger.Send(new SetActiveWorkspaceMessage(workspaceViewModel));
        }

        /// <summary>
        /// Gets settings through funcGetWorkspace (a provider Get or Import) and runs Check on
        /// them. Undamaged, or any level other than the two damaged ones, returns true.
        /// DamagedButCanLoad asks the user, and only Yes keeps the settings. DamagedNoCanLoad shows
        /// an error. Whenever false is returned the out value is null, so callers must test the
        /// bool before using it.
        /// </summary>
        private bool CheckWorkspace<TArgument>(Func<TArgument, WorkspaceSettings> funcGetWorkspace, TArgument argument, out WorkspaceSettings workspaceSettings)
        {
            DamageWorkspaceLevels damageLevel;
            try
            {
                workspaceSettings = funcGetWorkspace(argument);
                damageLevel = workspaceSettings.Check();
                if (damageLevel == DamageWorkspaceLevels.DamagedButCanLoad)
                {
                    MessageBoxResult messageBoxResult = ShowMessageBox(Strings.WorkspaceFileDamagedCanLoadMessage, Strings.OpeningWorkspaceCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        return true;
                    }
                    workspaceSettings = null;
                    return false;
                }

                if (damageLevel == DamageWorkspaceLevels.DamagedNoCanLoad)
                {
                    ShowMessageBox(Strings.WorkspaceFileDamagedMessage, Strings.OpeningWorkspaceCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    workspaceSettings = null;
                    return false;
                }

                return true;
            }
            catch(Exception e)
            {
                ShowMessageBox(Strings.WorkspaceFileDamagedMessage, Strings.OpeningWorkspaceCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                LoggerHelper.LogError(this, $"Неизвестная ошибка во время проверки шаблона", e);
                workspaceSettings = null;
                return false;
            }
        }

        /// <summary>
        /// Overload for list items: reads the stored workspace by the item's name.
        /// </summary>
        private bool CheckWorkspace(WorkspaceItemViewModel workspaceVm, out WorkspaceSettings workspaceSettings)
        {
            return this.CheckWorkspace(argument => workspaceProvider.Get(argument.Name), workspaceVm, out workspaceSettings);
        }

        /// <summary>
        /// Wraps the dialog service's message box and turns the answer into a MessageBoxResult
        /// through GetMessageBoxResult.
        /// </summary>
        private MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            var result = this.GetService<IDialogService>().ShowMessageBox(this, config => 
            {
                config.Message(message).Caption(caption).Buttons(button).Icon(icon);
            });
            return result.GetMessageBoxResult();

        }

        /// <summary>
        /// Closes this window first and then sends the activation for the chosen settings. It is
        /// the usual final step when a workspace is loaded without merging.
        /// </summary>
        private void Close(WorkspaceSettings workspaceSettings, bool changeOnlyModel, bool isDefault)
        {
            this.GetService<ICurrentWindowServiceEx>().Close();
            this.SetActiveWorkspace(workspaceSettings, changeOnlyModel ,isDefault);
        }

        /// <summary>
        /// Lazy iterator. The session's active workspace is read and the provider's names are
        /// fetched only when enumeration starts; OnInitializeAsync does this inside Task.Run.
        /// IsCurrent uses CompareInvariant against the active workspace's name.
        /// </summary>
        private IEnumerable<WorkspaceItemViewModel> GetWorkspaceItemVms()
        {
            WorkspaceViewModel workspaceViewModel = this.session.ActiveWorkspace;
            foreach (string name in this.workspaceProvider.GetNames())
            {
                yield return new WorkspaceItemViewModel
                {
                    Name = name,
                    IsCurrent = name.CompareInvariant(workspaceViewModel.Name),
                };
            }
        }


        /// <summary>
        /// Saves the current workspace only when the dialog asks for it. When naming is allowed
        /// (callers allow it only for a default workspace), the view model is renamed before
        /// committing, so the saved model carries the new name, and a list item is added after the
        /// save. Returns the saved settings, or null when nothing was saved.
        /// </summary>
        private WorkspaceSettings MergeCurrentWorkspaceWithClosingPanels(WorkspaceViewModel workspaceViewModel, ClosingWorkspaceResponse dialogResult)
        {
            WorkspaceSettings currentWorkspaceSettings = null;
            if (dialogResult.NeedSaveCurrentWorkspace)
            {
                if (dialogResult.AllowCurrentWorkspaceName)
                {
                    workspaceViewModel.Name = dialogResult.CurrentWorkspaceName;
                }
                currentWorkspaceSettings = workspaceViewModel.GetCommitedModel(true);
                this.workspaceProvider.Save(currentWorkspaceSettings);

                if (dialogResult.AllowCurrentWorkspaceName)
                {
                    this.WorkspacesSource.Add(new WorkspaceItemViewModel() { Name = currentWorkspaceSettings.Name });
                }
            }

            return currentWorkspaceSettings;
        }

        /// <summary>
        /// With merging, the opening workspace is read again from the provider by name, the current
        /// workspace is merged into it, and the result is activated while this window stays open;
        /// the merged settings are not saved here. Without merging, LoadWorkspace closes the window
        /// and activates the opening settings as given. With neither flag nothing happens.
        /// </summary>
        private void MergeClosingPanelsWithOpeningWorkspace(WorkspaceViewModel workspaceViewModel, WorkspaceSettings currentWorkspaceSettings, WorkspaceSettings openingWorkspaceSettings, ClosingWorkspaceResponse dialogResult)
        {
            if (dialogResult.NeedMergeWorkspace)
            {
                // Null arrives when the dialog did not ask for a save, so the current model is
                // committed here to still have panels to merge.
                currentWorkspaceSettings = currentWorkspaceSettings ?? workspaceViewModel.GetCommitedModel(true);
                // The opening workspace must already be stored under its name at this point, which
                // is why callers run AddWorkspaceItemVm before calling this method.
                WorkspaceSettings openingWorkspaceSettingsMerged = this.workspaceProvider.Get(openingWorkspaceSettings.Name);
                openingWorkspaceSettingsMerged = this.workspaceProvider.Merge(openingWorkspaceSettingsMerged, currentWorkspaceSettings);
                
                if (dialogResult.LoadWorkspace)
                {
                    this.SetActiveWorkspace(openingWorkspaceSettingsMerged,false,false);
                }
                
                return;
            }

            if (dialogResult.LoadWorkspace)
            {
                this.Close(openingWorkspaceSettings, false, false);
            }
        }

        


        /// <summary>
        /// Adds the list item and saves the settings under their Name, then returns the new item.
        /// Nothing here checks for duplicates: callers validate names or choose the rename path
        /// first.
        /// </summary>
        private WorkspaceItemViewModel AddWorkspaceItemVm(WorkspaceSettings workspaceSettings)
        {
            var workspaceItemVm = new WorkspaceItemViewModel
            {
                Name = workspaceSettings.Name
            };

            this.WorkspacesSource.Add(workspaceItemVm);
            LoggerHelper.LogInfo(this, $"Add workspace [{workspaceSettings.Name}] to list");
            this.workspaceProvider.Save(workspaceSettings);
            return workspaceItemVm;
        }

        /// <summary>
        /// The dialog is looked up locally only. Edits are applied to the settings object passed
        /// in, and they are written to the provider only when the editor reports confirmation.
        /// </summary>
        private void ShowWorkspaceEditor(WorkspaceSettings workspaceSettings)
        {
            var dialogService = this.GetService<IDialogService>(ServiceSearchMode.LocalOnly);
            if (!dialogService.ShowWorkspaceEditor(workspaceSettings, this))
            {
                return;
            }

            this.workspaceProvider.Save(workspaceSettings);
        }

        /// <summary>
        /// Builds a blank workspace view model with the given name and marks its list item current,
        /// adding the item if needed. It activates the view model before the old-format loader
        /// fills it, then commits and saves the result. Exceptions reach the caller after finally
        /// has cleared IsBusy.
        /// </summary>
        private async Task LoadOldWorkspaceAsync(string name, string openFilename)
        {
            try
            {
                LoggerHelper.LogInfo(this, $"Load old format workspace [{name}] from [{openFilename}]");
                this.IsBusy = true;
                // Pumps the dispatcher once so the IsBusy change is processed before the loading
                // work starts.
                DispatcherHelper.DoEvents(1);
                WorkspaceSettings workspaceSettings = this.workspaceProvider.CreateNewWorkspace();
                WorkspaceViewModel workspaceViewModel = this.workspaceFactory.CreateWorkspace(workspaceSettings);
                workspaceViewModel.Name = name;
                workspaceViewModel.IsDefault = false;

                // The item is matched with ==, and other items' IsCurrent flags are not cleared
                // here.
                WorkspaceItemViewModel workspaceItemVm = this.WorkspacesSource.FirstOrDefault(a => a.Name == name);
                if (workspaceItemVm != null)
                {
                    workspaceItemVm.IsCurrent = true;
                }
                else
                {
                    this.WorkspacesSource.Add(new WorkspaceItemViewModel { IsCurrent = true, Name = name });
                }

                // Activation comes before LoadToAsync, so the loader fills the workspace that is
                // already active.
                this.SetActiveWorkspace(workspaceViewModel);
                await this.oldWorkspaceLoader.LoadToAsync(workspaceViewModel, openFilename);
                // The committed model is taken only after loading finishes, so the save includes
                // what the loader added.
                workspaceSettings = workspaceViewModel.GetCommitedModel(false);
                this.workspaceProvider.Save(workspaceSettings);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// The workspace name comes from the file name without its extension; for example, Desk.lay
        /// becomes Desk. The current workspace's settings are committed up front so they can be
        /// saved after the dialog.
        /// </summary>
        private async Task ReadAndLoadWorkspaceAsync(string openFilename)
        {
            string name = Path.GetFileNameWithoutExtension(openFilename);
            var currentWorkspaceViewModel = this.session.ActiveWorkspace;
            var existWorkspace = this.workspaceProvider.Exists(name);
            WorkspaceSettings currentWorkspaceSettings = currentWorkspaceViewModel.GetCommitedModel(true);
            // With open panels, a closing dialog decides. Merging is disabled, and rewrite is
            // offered only when a stored workspace already has the name. Without panels, an
            // existing name is resolved through AskNewWorkspaceName, and a non-default current
            // workspace is saved silently.
            if (this.IsHasOpenedPanels(currentWorkspaceViewModel))
            {
                var closingPanelsInfo = currentWorkspaceViewModel.ActualPanelsSource.RequestClosing(CloseReason.ChangeActiveWorkspace).ToArray();
                var dialogResult = this.GetService<IDialogService>().ShowClosingWorkspaceDialog(this, config =>
                {
                    config.Title(Strings.OpeningWorkspaceCaption).Message(Strings.CurrentWorkspaceHasActiveWindowMessage)
                        .ClosingPanels(closingPanelsInfo).SetAllowMergeWorkspace(false).SetAllowRewrite(existWorkspace)
                        .SetAllowCurrentWorkspaceName(currentWorkspaceViewModel.IsDefault).OldName(name).SetNeedRewriteWorkspace(existWorkspace).SetNeedSaveCurrentWorkspace(true);
                });
                if (!dialogResult.IsOk)
                {
                    return;
                }

                // The current workspace is renamed only when the dialog allowed naming (it is
                // default), then stored.
                if (dialogResult.NeedSaveCurrentWorkspace)
                {
                    if (dialogResult.AllowCurrentWorkspaceName)
                    {
                        currentWorkspaceSettings.Name = dialogResult.CurrentWorkspaceName;
                    }
                    this.workspaceProvider.Save(currentWorkspaceSettings);
                }
                // Rename applies only when the name clashes. If the user chose rewrite instead,
                // the name stays, LoadOldWorkspaceAsync marks the existing item, and its save
                // replaces the stored entry.
                if (dialogResult.NeedRenameWorkspace && existWorkspace)
                {
                    name = dialogResult.RewriteWorkspaceName;
                }
            }
            else
            {
                if (existWorkspace)
                {
                    string newName = this.AskNewWorkspaceName(name);
                    // A null result from AskNewWorkspaceName means the prompt was cancelled, so
                    // the import stops before anything is saved.
                    if (newName.IsNullOrWhiteSpace())
                    {
                        return;
                    }

                    name = newName;
                }
                if (!currentWorkspaceViewModel.IsDefault)
                {
                    this.workspaceProvider.Save(currentWorkspaceSettings);
                }

            }

            await this.LoadOldWorkspaceAsync(name, openFilename);
            // The window is closed only after the old-format load has finished.
            this.GetService<ICurrentWindowServiceEx>().Close();
        }


        /// <summary>
        /// Returns null on cancel, oldName when the user chose to overwrite, and the typed
        /// replacement name when the user chose to rename.
        /// </summary>
        private string AskNewWorkspaceName(string oldName)
        {
            var result = this.GetService<IDialogService>().ShowClosingWorkspaceDialog(this, config =>
            {
                config.Title(Strings.OpeningWorkspaceCaption).Message(Strings.OverwriteWorkspaceMessage.Put(oldName))
                    .SetAllowMergeWorkspace(false).SetAllowRewrite(true).SetAllowCurrentWorkspaceName(false).OldName(oldName)
                    .SetNeedRewriteWorkspace(true).SetAllowNeedSaveCurrentWorkspace(false).SetNeedSaveCurrentWorkspace(false);
            });
            if (!result.IsOk)
            {
                return null;
            }
            if (result.NeedRenameWorkspace == false) return oldName;

            return result.RewriteWorkspaceName;
        }

        /// <summary>
        /// Offers to load an imported workspace. Returns false only when the user cancels the
        /// long-load prompt for a new workspace; ImportWorkspace adds and saves a new import only
        /// on true. For an existing workspace the result is ignored.
        /// </summary>
        private bool LoadImportedWorkspace(string title, bool showLongLoadWarning, WorkspaceSettings workspaceItemViewModel, bool isNew)
        {
            if (showLongLoadWarning)
            {
                // Buttons: Edit (keeps the box open, see CreateEditWorkspaceButton), Open as Yes
                // and default, and Import as No, which is the cancel button unless the workspace
                // is new. A new workspace also gets Cancel. A box closed without an answer maps to
                // Cancel through the argument of GetMessageBoxResult.
                var result = this.GetService<IDialogService>().ShowMessageBox(this, config =>
                {
                    config.Caption(title).Message(Strings.ImportLongLoadWorkspaceMessage).Icon(MessageBoxImage.Warning)
                        .AddCommand(this.CreateEditWorkspaceButton(workspaceItemViewModel))
                        .AddCommand(new UICommand(MessageBoxResult.Yes, Strings.Open, null, true, false))
                        .AddCommand(new UICommand(MessageBoxResult.No, Strings.Import, null, false, !isNew));
                    if (isNew)
                    {
                        config.AddCommand(new UICommand(MessageBoxResult.Cancel, Strings.Cancel, null, false, true));
                    }
                }).GetMessageBoxResult(MessageBoxResult.Cancel);
                // No keeps the import without loading it. Yes, and any other answer, falls through
                // to Close, which loads it.
                switch (result)
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.No:
                        return true;
                }
            }
            else if (this.ShowMessageBox(Strings.LoadImportedWorkspaceQuestion.Put(workspaceItemViewModel.Name), title,
                         MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return true;
            }

            this.Close(workspaceItemViewModel, false, false);
            return true;
        }

        /// <summary>
        /// True for any non-default workspace even with zero panels, and for a default one only if
        /// it holds at least one PanelViewModel. For example, an empty default workspace returns
        /// false, so the commands take their simple, dialog-free paths.
        /// </summary>
        private bool IsHasOpenedPanels(WorkspaceViewModel workspaceViewModel)
        {
            return !workspaceViewModel.IsDefault || workspaceViewModel.ActualPanelsSource.OfType<PanelViewModel>().Any();
        }
        #endregion Methods

        #region Implementation of IInitializeInViewModelAsync
        protected override async Task OnInitializeAsync()
        {
            // The names are gathered on a thread-pool thread, and the collection is assigned after
            // the await.
            this.WorkspacesSource = await Task.Run(() => new ObservableCollection<WorkspaceItemViewModel>(this.GetWorkspaceItemVms()));
            // Picks the first current item, or null when none matched the active workspace's name.
            this.SelectedItem = this.WorkspacesSource.FirstOrDefault(c => c.IsCurrent);
        }
        #endregion Implementation of IInitializeInViewModelAsync

        #region Commands

        #region ShowEditorCommand

        public ICommand ShowEditorCommand => this.showEditorCommand;

        /// <summary>
        /// For a non-current item, its stored settings are loaded and edited, and
        /// ShowWorkspaceEditor saves them on confirmation. For the current item, the live view
        /// model goes to the manage dialog instead, and nothing is saved here.
        /// </summary>
        private void OnShowEditorExecute()
        {
            WorkspaceItemViewModel workspaceItemVm = this.SelectedItem;
            if (!workspaceItemVm.IsCurrent)
            {
                string name = workspaceItemVm.Name;
                WorkspaceSettings workspaceSettings = this.workspaceProvider.Get(name);
                this.ShowWorkspaceEditor(workspaceSettings);
                return;
            }

            WorkspaceViewModel workspaceViewModel = this.session.ActiveWorkspace;
            var dialogService = this.GetService<IDialogService>(ServiceSearchMode.LocalOnly);
            dialogService.ShowWorkspaceManage(workspaceViewModel, this);
        }

        private bool CanOnShowEditorCanExecute()
        {
            return this.SelectedItem != null;
        }

        #endregion ShowEditorCommand

        #region AddCommand

        public ICommand AddCommand => this.addCommand;

        /// <summary>
        /// With panels, the closing dialog collects the new name and the save or merge choices. The
        /// current workspace is saved if asked, a blank workspace with the new name is added and
        /// stored, and it is then merged or loaded. Without panels, only a name is asked for.
        /// Errors are logged and the window stays open.
        /// </summary>
        private void OnAddExecute()
        {
            try
            {
                var dialogService = this.GetService<IDialogService>();
                WorkspaceViewModel workspaceViewModel = this.session.ActiveWorkspace;
                if (this.IsHasOpenedPanels(workspaceViewModel))
                {
                    var dialogResult = dialogService.ShowClosingWorkspaceDialog(this, config => 
                    {
                        config.Title(Strings.AddNewWorkspaceTitle).Message(Strings.CloseCurrentWorkspaceHasActiveWindowQuestionMessage)
                            .SetNewWorkspaceName(Strings.DefaultWorkspaceName).SetAllowNewWorkspaceName(true)
                            .SetNeedSaveCurrentWorkspace(!workspaceViewModel.IsDefault).SetAllowMergeWorkspace(true)
                            .ClosingPanels(workspaceViewModel.PanelsSource.RequestClosing(CloseReason.ChangeActiveWorkspace))
                            .SetAllowCurrentWorkspaceName(workspaceViewModel.IsDefault);
                    });
                    if (!dialogResult.IsOk)
                    {
                        return;
                    }
                    WorkspaceSettings closingWorkspaceSettings = this.MergeCurrentWorkspaceWithClosingPanels(workspaceViewModel, dialogResult);

                    WorkspaceSettings newWorkspaceSettings = this.workspaceProvider.CreateNewWorkspace();
                    newWorkspaceSettings.Name = dialogResult.NewWorkpaceName;
                    // Must run before the merge step, because
                    // MergeClosingPanelsWithOpeningWorkspace reads the new workspace back from the
                    // provider by name.
                    this.AddWorkspaceItemVm(newWorkspaceSettings);

                    this.MergeClosingPanelsWithOpeningWorkspace(workspaceViewModel, closingWorkspaceSettings, newWorkspaceSettings, dialogResult);
                }
                else
                {
                    var dialogResult = dialogService.InputText(this, config =>
                    {
                        config.Text(Strings.DefaultWorkspaceName).Title(() => Strings.AddNewWorkspaceTitle).Label(() => Strings.Name)
                            .OnValidateText(this.ValidateWorkspaceName);
                    });
                    if (!dialogResult.IsOk)
                    {
                        return;
                    }
                    // When the active workspace is default, its own committed model is renamed and
                    // stored as the new workspace. The activation then passes changeOnlyModel
                    // true, so the open workspace takes the new name and model.
                    WorkspaceSettings newWorkspaceSettings = workspaceViewModel.IsDefault ? 
                        workspaceViewModel.GetCommitedModel(true) : this.workspaceProvider.CreateNewWorkspace();
                    newWorkspaceSettings.Name = dialogResult.Text;
                    this.AddWorkspaceItemVm(newWorkspaceSettings);
                    
                    this.SetActiveWorkspace(newWorkspaceSettings, workspaceViewModel.IsDefault,false);
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogError(this, $"Не удалось создать пустое рабочее пространство из-за внутренней ошибки", e);
            }
        }

        #endregion AddCommand

        #region CloneCommand

        public ICommand CloneCommand => this.cloneCommand;

        private bool CanOnCloneCanExecute()
        {
            return this.SelectedItem != null;
        }

        /// <summary>
        /// The clone source is the live committed model when the selected item is current, and the
        /// stored copy otherwise. The source is renamed, added and saved, then loaded: through
        /// merge or load on the panel path, or through Close on the simple path.
        /// </summary>
        private void OnCloneExecute()
        {
            try
            {
                var dialogService = this.GetService<IDialogService>();
                WorkspaceViewModel workspaceViewModel = this.session.ActiveWorkspace;
                if (this.IsHasOpenedPanels(workspaceViewModel))
                {
                    var dialogResult = dialogService.ShowClosingWorkspaceDialog(this, config =>
                    {
                        // Merging is offered only when cloning a non-current item, since a clone
                        // of the current workspace would be merged with its own panels.
                        config.WindowTitle(Strings.CopyWorkspaceTitle).Message(Strings.CloseCurrentWorkspaceHasActiveWindowQuestionMessage)
                            .SetNewWorkspaceName(Strings.DefaultWorkspaceName).SetAllowNewWorkspaceName(true)
                            .SetNeedSaveCurrentWorkspace(!workspaceViewModel.IsDefault)
                            .SetAllowMergeWorkspace(!SelectedItem.IsCurrent)
                            .ClosingPanels(workspaceViewModel.PanelsSource.RequestClosing(CloseReason.ChangeActiveWorkspace))
                            .SetAllowCurrentWorkspaceName(workspaceViewModel.IsDefault);
                    });
                    if (!dialogResult.IsOk)
                    {
                        return;
                    }
                    WorkspaceSettings closingWorkspaceSettings = this.MergeCurrentWorkspaceWithClosingPanels(workspaceViewModel, dialogResult);

                    WorkspaceSettings cloneWorkspaceSettings = this.SelectedItem.IsCurrent ? workspaceViewModel.GetCommitedModel(true) : this.workspaceProvider.Get(this.SelectedItem.Name);
                    LoggerHelper.LogInfo(this, $"Clone workspace [{cloneWorkspaceSettings.Name}] to [{dialogResult.NewWorkpaceName}]");
                    cloneWorkspaceSettings.Name = dialogResult.NewWorkpaceName;
                    this.AddWorkspaceItemVm(cloneWorkspaceSettings);

                    this.MergeClosingPanelsWithOpeningWorkspace(workspaceViewModel, closingWorkspaceSettings, cloneWorkspaceSettings, dialogResult);
                }
                else
                {
                    var dialogResult = dialogService.InputText(this, config =>
                    {
                        // The name box starts with the selected item's name and is checked by
                        // ValidateWorkspaceName with no old name.
                        config.Title(() => Strings.CopyWorkspaceTitle).Text(SelectedItem.Name).Label(Strings.Name)
                            .OnValidateText(this.ValidateWorkspaceName);
                    });
                    if (!dialogResult.IsOk)
                    {
                        return;
                    }
                    WorkspaceSettings cloneWorkspaceSettings = this.SelectedItem.IsCurrent
                        ? workspaceViewModel.GetCommitedModel(true)
                        : workspaceProvider.Get(this.SelectedItem.Name);
                    LoggerHelper.LogInfo(this, $"Clone workspace [{cloneWorkspaceSettings.Name}] to [{dialogResult.Text}]");
                    cloneWorkspaceSettings.Name = dialogResult.Text;
                    this.AddWorkspaceItemVm(cloneWorkspaceSettings);
                    this.Close(cloneWorkspaceSettings, false,false);
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogError(this, $"Не удалось клонировать записанное рабочее пространство из-за внутренней ошибки", e);
            }
        }

        /// <summary>
        /// Passes the selected item's name as oldName, so a rename check treats that name as the
        /// item's own; the rename dialog uses this.
        /// </summary>
        private ValidationResult ValidateWorkspaceNameBoth(string value)
        {
            return this.ValidateWorkspaceName(value, SelectedItem.Name);
        }

        #endregion CloneCommand

        #region SetActiveWorkspaceCommand

        public ICommand SetActiveWorkspaceCommand => this.setActiveWorkspaceCommand;

        /// <summary>
        /// The &amp; operator evaluates both sides, and the null-conditional keeps the right side
        /// from throwing. With no selection, null == false is false, so the result is false. The
        /// result is true only for a selected, non-current item.
        /// </summary>
        private bool CanOnSetActiveWorkspaceCanExecute()
        {
            var workspaceItemVm = this.SelectedItem;
            return workspaceItemVm != null & workspaceItemVm?.IsCurrent == false;
        }

        /// <summary>
        /// Checks the stored workspace for damage and reads its long-load flag. With panels, it
        /// shows the closing dialog (merging allowed, rewrite off), saves if asked, and merges or
        /// loads. Without panels, only an optional long-load warning stands before Close loads it.
        /// </summary>
        private void OnSetActiveWorkspaceExecute()
        {
            try
            {
                WorkspaceItemViewModel workspaceItemVm = this.SelectedItem;
                if (!this.CheckWorkspace(workspaceItemVm, out WorkspaceSettings workspaceSettings))
                {
                    return;
                }

                // The long-load flag is checked on the settings CheckWorkspace returned, and the
                // dialog shows it as a warning.
                bool showLongLoadWarning = workspaceProvider.CheckWorkspace(workspaceSettings).HasFlag(WorkspaceProblems.MayBeLongLoad);
                var dialogService = this.GetService<IDialogService>();
                WorkspaceViewModel currentWorkspaceViewModel = this.session.ActiveWorkspace;
                bool needShowClosingWorkspace = this.IsHasOpenedPanels(currentWorkspaceViewModel);

                LoggerHelper.LogInfo(this, $"Load workspace [{currentWorkspaceViewModel?.Name}] to [{workspaceItemVm.Name}]");

                if (needShowClosingWorkspace)
                {
                    var closingPanelsInfo = currentWorkspaceViewModel.PanelsSource.RequestClosing(CloseReason.ChangeActiveWorkspace).ToArray();
                    var dialogResult = dialogService.ShowClosingWorkspaceDialog(this, cfg =>
                    {
                        cfg.Title(Strings.OpeningWorkspaceCaption).SetNeedSaveCurrentWorkspace(true)
                            .SetAllowRewrite(false).SetNeedRewriteWorkspace(false).SetAllowMergeWorkspace(true)
                            .SetShowLongLoadingWarning(showLongLoadWarning).SetOpeningWorkspace(workspaceSettings)
                            .Message(Strings.CurrentWorkspaceHasActiveWindowMessage).SetAllowCurrentWorkspaceName(currentWorkspaceViewModel.IsDefault)
                            .ClosingPanels(closingPanelsInfo);
                    });

                    if (!dialogResult.IsOk)
                    {
                        return;
                    }

                    WorkspaceSettings currentWorkspaceSettings = this.MergeCurrentWorkspaceWithClosingPanels(currentWorkspaceViewModel, dialogResult);
                    this.MergeClosingPanelsWithOpeningWorkspace(currentWorkspaceViewModel, currentWorkspaceSettings, workspaceSettings, dialogResult);
                }
                else
                {
                    if (showLongLoadWarning)
                    {
                        // Only Yes (Load as is) proceeds. Cancel, or a box closed without an
                        // answer, stops here, while Edit keeps the box open.
                        if (dialogService.ShowMessageBox(this, cfg =>
                            {
                                cfg.Caption(Strings.OpeningWorkspaceCaption).Message(Strings.OpenningWorkspaceMayBeLongLoadingMessage)
                                    .AddCommand(this.CreateEditWorkspaceButton(workspaceSettings))
                                    .AddCommand(new UICommand(MessageBoxResult.Yes, Strings.LoadAsIsButton, null, true, false))
                                    .AddCommand(new UICommand(MessageBoxResult.No, Strings.CancelButton, null, false, true))
                                    .Icon(MessageBoxImage.Warning);
                            }).GetMessageBoxResult() != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }
                    this.Close(workspaceSettings, false,false);
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogError(this, $"Не удалось загрузить записанное рабочее пространство  из-за внутренней ошибки", e);
            }
        }

        #endregion SetActiveWorkspaceCommand

        #region DeleteCommand

        public ICommand DeleteCommand => this.deleteCommand;

        private bool CanOnDeleteCanExecute()
        {
            return this.SelectedItem != null;
        }

        /// <summary>
        /// For the current workspace with panels to close, the closing-panels dialog alone decides,
        /// and the method returns either way. In every other case (a non-current item, or a current
        /// one with no closing panels) a Yes/No confirmation is asked first.
        /// </summary>
        private void OnDeleteExecute()
        {
            var item = this.SelectedItem;
            var dialogService = this.GetService<IDialogService>();
            var workspaceViewModel = this.session.ActiveWorkspace;
            if (item.IsCurrent)
            {
                var closingInfoPanels = workspaceViewModel.PanelsSource.RequestClosing(CloseReason.ChangeActiveWorkspace).ToArray();
                if (closingInfoPanels.Any())
                {
                    
                    if (
                        this.GetService<IDialogService>().ShowClosingPanelsDialog(this, new ClosingPanelsConfig()
                        {
                            Panels = closingInfoPanels,
                            Title = this.Title?.ToString(),
                            Message = Strings.DeleteWorkspaceWithPanelsMessage
                        }))
                    {
                        // Removing the current item also sends a new blank default workspace, see
                        // RemoveWorkspace.
                        this.RemoveWorkspace(item);
                    }

                    return;
                }

            }

            if (dialogService.ShowMessageBox(
                    this,
                    config => config.Message(Strings.DeleteWorkspaceMessage.Put(item.Name))
                        .Caption(this.Title.ToString())
                        .Buttons(MessageBoxButton.YesNo).Icon(MessageBoxImage.Question)
                )
                .GetMessageBoxResult() == MessageBoxResult.Yes)
            {
                this.RemoveWorkspace(item);
            }
        }

        #endregion DeleteCommand

        #region RenameCommand

        public ICommand RenameCommand => this.renameCommand;


        private bool CanOnRenameCanExecute()
        {
            return this.SelectedItem != null;
        }

        /// <summary>
        /// The new name is validated with the item's old name passed on. If the item is current,
        /// the live view model is renamed and its committed model is saved. Example: A to B saves B
        /// and then deletes A; A to A only saves, because CompareInvariant finds no difference.
        /// </summary>
        private void OnRenameExecute()
        {
            try
            {
                var dialogService = this.GetService<IDialogService>();
                WorkspaceViewModel workspaceViewModel = this.session.ActiveWorkspace;
                WorkspaceItemViewModel itemViewModel = this.SelectedItem;
                var dialogResult = dialogService.InputText(this, config =>
                {
                    config.Text(itemViewModel.Name).Title(Strings.RenameWorkspaceTitle)
                        .Label(Strings.Name).OnValidateText(this.ValidateWorkspaceNameBoth);
                });
                if (!dialogResult.IsOk)
                {
                    return;
                }
                LoggerHelper.LogInfo(this, $"Rename workspace [{itemViewModel.Name}] to [{dialogResult.Text}]");
                // A non-current workspace is read from storage under its old name. Save stores
                // under the new name, and the old stored entry is then deleted.
                string oldName = itemViewModel.Name;
                // The list item is renamed before the provider is touched, so the view shows the
                // new name at once.
                itemViewModel.Name = dialogResult.Text;
                WorkspaceSettings workspaceSettings = itemViewModel.IsCurrent
                    ? workspaceViewModel.GetCommitedModel(true)
                    : workspaceProvider.Get(oldName);
                if (itemViewModel.IsCurrent)
                {
                    workspaceViewModel.Name = itemViewModel.Name;
                }

                workspaceSettings.Name = dialogResult.Text;
                this.workspaceProvider.Save(workspaceSettings);
                if (!oldName.CompareInvariant(workspaceSettings.Name))
                {
                    this.workspaceProvider.Delete(oldName);
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogError(this, $"Не удалось переименовать рабочее пространство из-за внутренней ошибки", e);
            }
        }

        #endregion RenameCommand

        #region ExportCommand

        public ICommand ExportCommand => this.exportCommand;

        private bool CanOnExportCanExecute()
        {
            return this.SelectedItem != null;
        }

        /// <summary>
        /// The file dialog opens outside the try, and cancelling it ends the command. The current
        /// workspace is exported from its live committed model and any other from storage.
        /// File.WriteAllText replaces an existing file at the chosen path.
        /// </summary>
        private void OnExportExecute()
        {
            var dialogService = this.GetService<ISaveFileDialogService>();
            dialogService.DefaultFileName = SelectedItem.Name;
            if (!dialogService.ShowDialog())
            {
                return;
            }


            try
            {
                WorkspaceItemViewModel workspaceItemVm = this.SelectedItem;
                WorkspaceSettings workspaceSettings = workspaceItemVm.IsCurrent ?
                    this.session.ActiveWorkspace.GetCommitedModel(true) : this.workspaceProvider.Get(workspaceItemVm.Name);
                
                LoggerHelper.LogInfo(this, $"Export workspace [{workspaceSettings.Name}]");
                var result =  this.workspaceProvider.Export(workspaceSettings);

                File.WriteAllText(dialogService.GetFullFileName(), result);
            }
            catch (Exception e)
            {
                LoggerHelper.LogError(this, $"Не удалось экспортировать рабочее пространство из-за внутренней ошибки", e);
            }
        }


        #endregion ExportCommand

        #region ImportCommand

        public ICommand ImportCommand => this.importCommand;

        /// <summary>
        /// Import needs no selection, so it can always run.
        /// </summary>
        private bool CanOnImportCanExecute()
        {
            return true;
        }

        /// <summary>
        /// The filter joins the new-format filter and the old-format filter, so filter index 1 is
        /// new format and index 2 is old format. FilterIndex is read again after the dialog to see
        /// which one the user picked. Errors from either path are logged here.
        /// </summary>
        private async Task OnImportExecute()
        {
            var dialogService = this.GetService<IOpenFileDialogService>();
            dialogService.FilterIndex = 1;
            dialogService.Filter = string.Join("|", Strings.LayoutFileFilter, this.oldWorkspaceLoader.OldFileFilter);

            if (!dialogService.ShowDialog())
            {
                return;
            }

            var filename = dialogService.GetFullFileName();

            try
            {
                switch (dialogService.FilterIndex)
                {
                    case 2:
                        await this.ReadAndLoadWorkspaceAsync(filename);
                        break;
                    default:
                        this.ImportWorkspace(filename);
                        break;
                }
            }
            
            catch (Exception e)
            {
                LoggerHelper.LogError(this, $"Не удалось импортировать рабочее пространство из-за внутренней ошибки", e);
            }
        }


        private void ImportWorkspace(string file)
        {
            // File.ReadAllText runs as an argument before CheckWorkspace, so a read error goes to
            // OnImportExecute's catch. Parse errors inside Import instead become the damaged-file
            // message.
            var workspaceSettings = CheckWorkspace<string>(f => workspaceProvider.Import(f), File.ReadAllText(file),
                out var importingWorkspaceSettings);
            if (!workspaceSettings)
            {
                return;
            }

            // Long-load detection runs on the parsed settings, before the name is changed.
            bool showLongLoadWarning = workspaceProvider.CheckWorkspace(importingWorkspaceSettings).HasFlag(WorkspaceProblems.MayBeLongLoad);

            // The imported workspace always takes the file's name, whatever name the file itself
            // held.
            importingWorkspaceSettings.Name = Path.GetFileNameWithoutExtension(file);

            // An existing item is found with CompareInvariant, and later steps depend on it. It
            // enables rewrite in the panel dialog, triggers the overwrite prompt otherwise, and
            // passes its name as OldName.
            WorkspaceItemViewModel existingWorkspace = this.WorkspacesSource.FirstOrDefault(a => a.Name.CompareInvariant(importingWorkspaceSettings.Name));
            LoggerHelper.LogInfo(this, $"Import workspace [{importingWorkspaceSettings.Name}] from [{file}]");
            WorkspaceViewModel currentWorkspaceViewModel = this.session.ActiveWorkspace;
            bool needClosingPanels = this.IsHasOpenedPanels(currentWorkspaceViewModel);

            if (needClosingPanels)
            {
                var closingPanelsInfo = currentWorkspaceViewModel.PanelsSource.RequestClosing(CloseReason.ChangeActiveWorkspace).ToArray();
                var dialogResult = this.GetService<IDialogService>().ShowClosingWorkspaceDialog(this, cfg =>
                {
                    cfg.Title(Strings.ImportingWorkspaceCaption)
                        .Message(Strings.CurrentWorkspaceHasActiveWindowMessage)
                        .ClosingPanels(closingPanelsInfo)
                        .SetAllowMergeWorkspace(true)
                        .SetAllowRewrite(existingWorkspace != null)
                        .SetAllowLoadWorkspace(true)
                        .SetLoadWorkspaceMessage(Strings.LoadImportedWorkspace)
                        .SetOpeningWorkspace(importingWorkspaceSettings).SetShowLongLoadingWarning(showLongLoadWarning)
                        .SetAllowCurrentWorkspaceName(currentWorkspaceViewModel.IsDefault).OldName(existingWorkspace?.Name)
                        .SetNeedRewriteWorkspace(existingWorkspace != null).SetNeedSaveCurrentWorkspace(true);
                });

                if (!dialogResult.IsOk)
                {
                    return;
                }

                WorkspaceSettings workspaceSettingsMerged = this.MergeCurrentWorkspaceWithClosingPanels(currentWorkspaceViewModel, dialogResult);
                // Rewrite sets the existing item to the import's name and replaces the stored
                // entry without adding an item. Rename stores the import under the typed name as a
                // new item. Otherwise the import is added as a new item.
                if (dialogResult.NeedRewriteWorkspace && existingWorkspace != null)
                {
                    existingWorkspace.Name = importingWorkspaceSettings.Name;
                    this.workspaceProvider.Save(importingWorkspaceSettings);
                }
                else if (dialogResult.NeedRenameWorkspace && existingWorkspace != null)
                {
                    importingWorkspaceSettings.Name = dialogResult.RewriteWorkspaceName;
                    existingWorkspace = this.AddWorkspaceItemVm(importingWorkspaceSettings);
                }
                else
                {
                    existingWorkspace = this.AddWorkspaceItemVm(importingWorkspaceSettings);
                }
                // Re-reads the import from the provider by name if merging, which works because
                // every branch above has saved it.
                this.MergeClosingPanelsWithOpeningWorkspace(currentWorkspaceViewModel, workspaceSettingsMerged, importingWorkspaceSettings, dialogResult);

            }
            else
            {
                if (existingWorkspace != null)
                {
                    // Three choices: Overwrite saves over the stored entry, Skip ends the import,
                    // Rename asks for a validated new name and adds a new item. A prompt with no
                    // Id counts as Skip.
                    var closeResult = this.GetService<IDialogService>().ShowMessageBox(this, config =>
                    {
                        config.Message(Strings.OverwriteWorkspaceMessage.Put(existingWorkspace.Name))
                            .Caption(Strings.OpeningWorkspaceCaption).Icon(MessageBoxImage.Question)
                            .AddCommand(new UICommand(OverwriteCommandId, Strings.YesButton, null, true, false))
                            .AddCommand(new UICommand(SkipCommandId, Strings.NoButton, null, false, true))
                            .AddCommand(new UICommand(RenameCommandId, Strings.RenameButton, null, false, false));
                    })?.Id?.ToString() ?? SkipCommandId;
                    switch (closeResult)
                    {
                        case SkipCommandId:
                            return;
                        case OverwriteCommandId:
                            existingWorkspace.Name = importingWorkspaceSettings.Name;
                            this.workspaceProvider.Save(importingWorkspaceSettings);
                            break;
                        case RenameCommandId:
                            var dialogResult = this.GetService<IDialogService>().InputText(this, config =>
                            {
                                config.Title(Strings.RenameWorkspaceTitle)
                                    .OnValidateText(value => this.ValidateWorkspaceName(value, importingWorkspaceSettings.Name))
                                    .Text(importingWorkspaceSettings.Name);
                            });
                            if (!dialogResult.IsOk)
                            {
                                return;
                            }

                            importingWorkspaceSettings.Name = dialogResult.Text;
                            existingWorkspace = this.AddWorkspaceItemVm(importingWorkspaceSettings);
                            break;
                    }

                    // For an existing name the workspace is already saved, so the load offer's
                    // result is not needed.
                    this.LoadImportedWorkspace(Strings.ImportingWorkspaceCaption, showLongLoadWarning, importingWorkspaceSettings, false);
                    return;
                }

                // For a new name, the load offer runs first, and the workspace is added and saved
                // only if it returns true. When the user chose Open, the activation message goes
                // out inside LoadImportedWorkspace before this save.
                if (this.LoadImportedWorkspace(Strings.ImportingWorkspaceCaption, showLongLoadWarning, importingWorkspaceSettings, true))
                {
                    this.AddWorkspaceItemVm(importingWorkspaceSettings);
                }
            }
        }




        #endregion ImportCommand

        #region SaveCommand

        public ICommand SaveCommand => this.saveCommand;

        private bool CanOnSaveCanExecute()
        {
            return this.SelectedItem != null;
        }

        /// <summary>
        /// Saves the live workspace over the selected item's stored entry after confirmation.
        /// Example: selected B while A is current. The live view model is named B and made
        /// non-default, the flag moves from A to B, and the model is stored as B; A's stored entry
        /// is left as it was.
        /// </summary>
        private void OnSaveExecute()
        {
            try
            {
                WorkspaceItemViewModel itemViewModel = this.SelectedItem;
                WorkspaceViewModel workspaceViewModel = this.session.ActiveWorkspace;

                MessageBoxResult dialogResult =
                    this.ShowMessageBox(Strings.OverwriteWorkspaceMessage.Put(itemViewModel.Name), Strings.SavingCurrentWokspace, MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (dialogResult != MessageBoxResult.Yes)
                {
                    return;
                }

                // The name and default flag are changed before GetCommitedModel, so the saved
                // model carries the selected name.
                workspaceViewModel.Name = itemViewModel.Name;
                workspaceViewModel.IsDefault = false;
                WorkspaceItemViewModel oldCurrentWorkspaceItemViewModel = this.WorkspacesSource.FirstOrDefault(c => c.IsCurrent);
                if (oldCurrentWorkspaceItemViewModel != null)
                {
                    oldCurrentWorkspaceItemViewModel.IsCurrent = false;
                }
                itemViewModel.IsCurrent = true;

                WorkspaceSettings workspaceSettings = workspaceViewModel.GetCommitedModel(true);
                LoggerHelper.LogInfo(this, $"Save current workspace [{workspaceSettings.Name}]");
                this.workspaceProvider.Save(workspaceSettings);
            }
            catch (Exception e)
            {
                LoggerHelper.LogError(this, $"Не удалось сохранить рабочее пространство из-за внутренней ошибки", e);
            }
        }

        /// <summary>
        /// Builds the Edit button for the long-load prompts. It has Id None and is neither default
        /// nor cancel. Its command sets Cancel on the event args, which keeps the message box open,
        /// and then opens the editor on the same settings object that the prompt may go on to load.
        /// </summary>
        private UICommand CreateEditWorkspaceButton(WorkspaceSettings workspaceSettings)
        {
            return new UICommand(MessageBoxResult.None, Strings.EditWorkspaceButton, new DelegateCommand<CancelEventArgs>(args =>
            {
                args.Cancel = true;
                this.ShowWorkspaceEditor(workspaceSettings);
            }), false, false);
        }
        #endregion SaveCommand

        #endregion Commands

        /// <summary>
        /// The base handling runs first, then the title is re-read from the localized strings for
        /// the new culture.
        /// </summary>
        protected override void OnCultureChanged()
        {
            base.OnCultureChanged();
            this.Title = Strings.WorkspacesTitle;
        }

    }
}
