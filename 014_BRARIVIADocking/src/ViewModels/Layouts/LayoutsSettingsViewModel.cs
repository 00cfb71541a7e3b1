/*
 * Drives a child window for managing the active workspace's layouts. It exposes that workspace's
 * layout collection and current selection for a list, and offers commands to load, delete, add,
 * rename, clone and reorder layouts, plus a toolbar. Runtime initialization resolves the session
 * and subscribes to its workspace-loaded event. Async initialization then fills the list and
 * selection from the active workspace, and the event handler refills them whenever a workspace
 * loads. Most commands read the active workspace and selection only when they run, hand the work
 * to the dialog service or workspace methods, and log exceptions instead of rethrowing them.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Localization;
using Utils.Common.Logging;
using System.Windows.Controls;
using System;
using System.Linq;
using Utils.Common.Extensions;
using System.Threading.Tasks;

namespace BRARIVIA.Docking.ViewModels.Layouts
{
    /// <summary>
    /// Настройки раскладок.
    /// </summary>
    public class LayoutsSettingsViewModel : ChildWindowViewModelBase, IDocumentContent
    {
        #region Поля

        /// <summary>
        /// Assigned in OnInitializeInRuntime. Every command and OnInitializeAsync dereference it
        /// without a null check, so they rely on runtime initialization having run first.
        /// </summary>
        private ISession session;
        private ObservableCollection<UICommand> toolBarItemsSource;
        /// <summary>
        /// Holds the workspace's own LayoutsSource reference rather than a copy, so Up and Down
        /// moves reorder the workspace's collection itself.
        /// </summary>
        private ObservableCollection<LayoutViewModel> itemsSource;
        private LayoutViewModel selectedItem;
        /// <summary>
        /// Supplied by the IDocumentContent host; CloseCommand closes the document through it.
        /// </summary>
        private IDocumentOwner documentOwner;
        private readonly ICommand loadLayoutCommand;
        private readonly ICommand deleteCommand;
        private readonly ICommand addCommand;
        private readonly ICommand renameCommand;
        private readonly ICommand cloneCommand;
        private readonly ICommand upCommand;
        private readonly ICommand downCommand;
        private readonly ICommand showLayoutsListCommand;
        private readonly ICommand closeCommand;
        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализация по умолчанию.
        /// </summary>
        public LayoutsSettingsViewModel()
        {
            // Enabled only when a layout is selected and it is not already active. The window is
            // closed before the layout switch, so an exception from Close skips the switch and is
            // only logged.
            this.loadLayoutCommand = new DelegateCommand(
                () =>
                {
                    try
                    {
                        this.GetService<ICurrentWindowServiceEx>().Close();
                        this.session.ActiveWorkspace.ChangeCurrentLayout(this.SelectedItem.Id, true);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.LogError(this, $"Ошибка при загрузке раскладки", ex);
                    }
                },
                () => this.SelectedItem != null && !this.SelectedItem.IsActive);

            // The selection and workspace are captured before the dialog opens. The window is
            // raised with Top only when DeleteLayout returns true. The null-conditional means a
            // missing window service is tolerated here, unlike the load and clone commands.
            this.deleteCommand = new DelegateCommand(
                () =>
                {
                    LayoutViewModel selectedItem = null;
                    WorkspaceViewModel workspaceViewModel = null;
                    try
                    {
                        selectedItem = this.SelectedItem;
                        workspaceViewModel = this.session.ActiveWorkspace;
                        if (this.GetService<IDialogService>().DeleteLayout(workspaceViewModel, selectedItem, this))
                            this.GetService<ICurrentWindowServiceEx>()?.Top();
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.LogError(this, $"Ошибка при удалении раскладки", ex);
                    }
                },
                () => this.SelectedItem != null);

            // Has no can-execute delegate, so it stays enabled even with nothing selected. The
            // window is raised again only when the add dialog returns OK.
            this.addCommand = new DelegateCommand(
                () =>
                {
                    try
                    {
                        var workspaceViewModel = this.session.ActiveWorkspace;
                        var response = this.GetService<IDialogService>().AddLayout(workspaceViewModel, this);
                        if (response.IsOk)
                            this.GetService<ICurrentWindowServiceEx>()?.Top();
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.LogError(this, $"Ошибка при добавлении раскладки", ex);
                    }
                });

            // Enabled only with a selection. Only the layout id is passed to the dialog, and there
            // is no try block here, so exceptions from the dialog reach whoever executes the
            // command.
            this.renameCommand = new DelegateCommand(
                () =>
                {
                    var layoutId = this.SelectedItem.Id;
                    var workspaceViewModel = this.session.ActiveWorkspace;
                    this.GetService<IDialogService>().RenameLayout(workspaceViewModel, layoutId, this);
                },
                () => this.SelectedItem != null);

            this.cloneCommand = new DelegateCommand(
                () =>
                {
                    try
                    {
                        // Builds the target layout up front with a fresh GUID id and the default
                        // name. That name becomes the initial text of the input dialog.
                        var layout = new LayoutViewModel(new LayoutSettings { Id = Guid.NewGuid().ToString(), Name = Strings.DefaultLayoutName });
                        var workspace = this.session.ActiveWorkspace;
                        var selectedItem = this.SelectedItem;
                        // Each edit in the dialog is checked by the workspace's
                        // ValidateLayoutName, so name rules live in the workspace, not here.
                        var response = this.GetService<IDialogService>().InputText(this,
                            config => config
                                .Title(Strings.CopyLayoutTitle)
                                .Label(Strings.Name)
                                .Text(layout.Name)
                                .OnValidateText(text => workspace.ValidateLayoutName(text)));
                        // On OK, the entered text is written to both the view model's Name and its
                        // underlying Model.Name before cloning. The clone source is the selection
                        // captured before the dialog opened, not the current one.
                        if (response.IsOk)
                        {
                            this.GetService<ICurrentWindowServiceEx>().Close();
                            layout.Name = response.Text;
                            layout.Model.Name = response.Text;
                            this.session.ActiveWorkspace.CloneLayout(selectedItem, layout);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.LogError(this, $"Ошибка при клонировании раскладки", ex);
                    }
                },
                () => this.SelectedItem != null);

            // Enabled only when the selected index is above 0. For example, index 2 moves to index
            // 1; ObservableCollection.Move raises a single Move change notification.
            this.upCommand = new DelegateCommand(
                () =>
                {
                    var selectedItem = this.SelectedItem;
                    var index = this.ItemsSource.IndexOf(selectedItem);
                    this.ItemsSource.Move(index, index - 1);
                },
                () => this.SelectedItem != null && this.ItemsSource != null && this.ItemsSource.IndexOf(this.SelectedItem) > 0);

            // Enabled only when the selected index is below Count - 1. For example, with 4 items,
            // index 3 is disabled and index 1 moves to index 2.
            this.downCommand = new DelegateCommand(
                () =>
                {
                    var selectedItem = this.SelectedItem;
                    var index = this.ItemsSource.IndexOf(selectedItem);
                    this.ItemsSource.Move(index, index + 1);
                },
                () => this.SelectedItem != null && this.ItemsSource != null && this.ItemsSource.IndexOf(this.SelectedItem) < this.ItemsSource.Count - 1);

            // Opens the layouts list panel through the ShowViewModelExtension helper, using this
            // view model as the source.
            this.showLayoutsListCommand = new DelegateCommand(
                () => ShowViewModelExtension.ShowPanelViewModel<LayoutsListViewModel>(this));

            // Asks the hosting document owner to close this document.
            this.closeCommand = new DelegateCommand(
                () => this.DocumentOwner.Close(this, true));

            // Exactly two toolbar entries. The second has an empty caption and a null command.
            // OnCultureChanged finds the first by its "LayoutsListButton" id, so that id must stay
            // in step with the lookup there.
            this.ToolBarItemsSource = new ObservableCollection<UICommand>
            {
                new UICommand(
                    id: "LayoutsListButton",
                    caption: Strings.LayoutsListButton,
                    command: this.ShowLayoutsListCommand),
                new UICommand(
                    id: "EmptyButton",
                    caption: string.Empty,
                    command: (ICommand<CancelEventArgs>)null)
            };
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Источник для элементов меню панели инструментов.
        /// </summary>
        public ObservableCollection<UICommand> ToolBarItemsSource
        {
            get => this.toolBarItemsSource;
            // SetValue raises property-change notification, so bound views follow reassignment of
            // the whole collection.
            set => this.SetValue(ref this.toolBarItemsSource, value);
        }

        /// <summary>
        /// Источник элементов для списка.
        /// </summary>
        public ObservableCollection<LayoutViewModel> ItemsSource
        {
            get => this.itemsSource;
            set => this.SetValue(ref this.itemsSource, value);
        }

        /// <summary>
        /// Выбранный элемент.
        /// </summary>
        public LayoutViewModel SelectedItem
        {
            get => this.selectedItem;
            set => this.SetValue(ref this.selectedItem, value);
        }

        /// <summary>
        /// Unlike the other properties, this is a plain field setter with no change notification.
        /// </summary>
        public IDocumentOwner DocumentOwner
        {
            get => this.documentOwner;
            set => this.documentOwner = value;
        }

        #endregion

        #region Обработчики событий

        /// <summary>
        /// Runs on each session workspace load and always re-reads the session's current
        /// ActiveWorkspace rather than using the sender.
        /// </summary>
        private void Session_ActiveWorkspaceLoaded(object sender, EventArgs e)
        {
            this.OnActiveWorkspaceLoaded(this.session.ActiveWorkspace);
        }

        private void OnActiveWorkspaceLoaded(WorkspaceViewModel workspace)
        {
            this.ItemsSource = workspace.LayoutsSource;
            // Selection is cleared when the current layout is the main one; otherwise the current
            // layout becomes selected. Because of this, selection-based commands start disabled
            // for the main layout.
            this.SelectedItem = workspace.CurrentLayout.IsMain ? null : workspace.CurrentLayout;
        }


        #endregion

        #region Методы

        /// <inheritdoc />
        public void OnClose(CancelEventArgs e)
        {
        }

        /// <inheritdoc />
        public void OnDestroy()
        {
        }

        /// <inheritdoc />
        protected override void OnInitializeInRuntime()
        {
            base.OnInitializeInRuntime();
            // Resolving the session and subscribing here means later workspace loads refresh the
            // list even while the window is open.
            this.session = this.Resolve<ISession>();
            this.session.ActiveWorkspaceLoaded += this.Session_ActiveWorkspaceLoaded;
            this.Title = Strings.LayoutsSettingsTitle;
        }

        /// <inheritdoc />
        protected override Task OnInitializeAsync()
        {
            // Fills the list from whatever workspace is active at startup. It completes
            // synchronously, returning an already finished task.
            this.OnActiveWorkspaceLoaded(this.session.ActiveWorkspace);
            return Task.FromResult(true);
        }

        /// <inheritdoc />
        protected override void OnCultureChanged()
        {
            // Обновляем объекты локализации.
            base.OnCultureChanged();
            // Title and toolbar caption are read from Strings again, because they were captured as
            // plain values under the previous culture.
            this.Title = Strings.LayoutsSettingsTitle;

            // Языкозависимые свойства.
            var layoutsListButton = this.ToolBarItemsSource.FirstOrDefault(c => object.Equals(c.Id, "LayoutsListButton"));
            // The lookup may find nothing if the toolbar collection was replaced, so the caption
            // is updated only when the button exists.
            if (layoutsListButton != null)
                layoutsListButton.Caption = Strings.LayoutsListButton;
        }

        #endregion

        #region Команды

        /// <summary>
        /// Комнада загрузки раскладки.
        /// </summary>
        public ICommand LoadLayoutCommand
        {
            get => this.loadLayoutCommand;
        }

        /// <summary>
        /// Комнада удаления раскладки.
        /// </summary>
        public ICommand DeleteCommand
        {
            get => this.deleteCommand;
        }

        /// <summary>
        /// Комнада добавления раскладки.
        /// </summary>
        public ICommand AddCommand
        {
            get => this.addCommand;
        }

        /// <summary>
        /// Комнада переименования раскладки.
        /// </summary>
        public ICommand RenameCommand
        {
            get => this.renameCommand;
        }

        /// <summary>
        /// Комнада клонирования раскладки.
        /// </summary>
        public ICommand CloneCommand
        {
            get => this.cloneCommand;
        }

        /// <summary>
        /// Комнада перемещения раскладки вверх в списке.
        /// </summary>
        public ICommand UpCommand
        {
            get => this.upCommand;
        }

        /// <summary>
        /// Комнада перемещения раскладки вниз в списке.
        /// </summary>
        public ICommand DownCommand
        {
            get => this.downCommand;
        }

        /// <summary>
        /// Кнопка перехода к списку раскладок.
        /// </summary>
        public ICommand ShowLayoutsListCommand
        {
            get => this.showLayoutsListCommand;
        }

        /// <summary>
        /// Команда закрытия.
        /// </summary>
        public ICommand CloseCommand
        {
            get => this.closeCommand;
        }
        #endregion
    }
}
