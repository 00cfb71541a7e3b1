/*
 * Static extension methods that open the docking module's modal dialogs and documents: layout
 * settings, workspace lists and editors, prompts for closing panels and workspaces, text input,
 * message boxes, and adding, renaming or deleting layouts. Several public methods follow one
 * pattern: build a view model from a configuration callback, attach UICommand buttons, pass both
 * to IDialogService.ShowDialog, and turn the chosen command into a bool or a response object.
 * ShowDialogAndCreateViewModel works differently. It creates the view model on a thread-pool task
 * while the view and DXDialogWindow are resolved. Initilaize then wires them together, centres the
 * window and hooks a visibility handler that applies the owner's topmost state through
 * SetWindowPos. A static flag lets only one such dialog open at a time.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Grid.Hierarchy;
using BRARIVIA.Docking.Behaviors;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Xaml.Win32;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using BRARIVIA.Localization;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;

namespace BRARIVIA.Docking.Extensions
{
    /// <summary>
    ///     Расширения для общих диалогов.
    /// </summary>
    public static class CommonDialogsExtensions
    {
        #region Private members

        /// <summary>
        /// Set to 1 while ShowDialogAndCreateViewModel has a dialog open and 0 otherwise. It is
        /// changed only through Interlocked, so two callers cannot both claim it.
        /// </summary>
        private static int isShowingDialog;

        /// <summary>
        /// Attached nullable bool, defaulting to null, that stores on the dialog window whether its
        /// owner was topmost during setup. DefaultDialogIsVisibleChanged reads it back once the
        /// window has a native handle.
        /// </summary>
        public static readonly DependencyProperty TopmostProperty = DependencyProperty.RegisterAttached(
            "Topmost", typeof(bool?), typeof(CommonDialogsExtensions), new PropertyMetadata(null));

        private static void SetTopmost(DependencyObject d, bool? value)
        {
            d.SetValue(TopmostProperty, value);
        }

        private static bool? GetTopmost(DependencyObject d)
        {
            return (bool?)d.GetValue(TopmostProperty);
        }

        #endregion

        /// <summary>
        /// Reuses the layout-settings document if one with that id already exists, otherwise
        /// creates it with parentViewModel as parent. It then shows the document and makes it
        /// active; DestroyOnClose means a later call builds a fresh one.
        /// </summary>
        public static void ShowLayoutsSettings(this IDocumentManagerService service, object parentViewModel)
        {
            IDocument document = service.FindDocumentByIdOrCreate(DockingNames.LayoutSettingsViewDocument, s => s.CreateDocument(DockingNames.LayoutSettingsViewDocument, null, parentViewModel));
            document.Title = Strings.LayoutsSettingsTitle;
            document.DestroyOnClose = true;
            document.Show();
            service.ActiveDocument = document;
        }

        /// <summary>
        /// Opens the bound workspaces view as a dialog with the localized title and no view model
        /// or parameter, and returns the command the user closed it with.
        /// </summary>
        public static UICommand ShowWorkspacesList(this IDialogService dialogService, object parentViewModel)
        {
            return dialogService.ShowDialog(null, Strings.WorkspacesTitle, DockingNames.BindedWorkspacesView, null, parentViewModel);
        }

        /// <summary>
        /// Returns true only when the user picks the Yes command; No is the cancel command, so
        /// closing the window counts as a refusal.
        /// </summary>
        public static bool ShowClosingPanelsDialog(this IDialogService dialogService, object parentVIewModel, ClosingPanelsConfig config, Window parentWindow = null)
        {
            var closingPanelsViewModel = new ClosingPanelsViewModel(config.Panels)
            {
                Message = config.Message,
                AllowTitle = config.AllowTitle,
                Title = config.Title,
                Commands = new[]
                {
                    new UICommand(MessageBoxResult.Yes, config.YesTitle, null, isDefault: true, isCancel: false),
                    new UICommand(MessageBoxResult.No, config.NoTitle, null, isDefault: false, isCancel: true)
                },
            };
            // Only an IDialogServiceEx accepts an explicit parent window; a plain IDialogService
            // uses its own owner. In both cases WindowTitle falls back to the view model's Title
            // when it is null.
            UICommand result = dialogService is IDialogServiceEx service
                ? service.ShowDialog(parentWindow, closingPanelsViewModel.Commands, config.WindowTitle ?? closingPanelsViewModel.Title, DockingNames.ClosingPanelsView, closingPanelsViewModel, null, parentVIewModel)
                : dialogService.ShowDialog(closingPanelsViewModel.Commands, config.WindowTitle ?? closingPanelsViewModel.Title, DockingNames.ClosingPanelsView, closingPanelsViewModel, null, parentVIewModel);
            return result.GetMessageBoxResult() == MessageBoxResult.Yes;
        }

        /// <summary>
        /// The caller fills an InputTextFieldConfig through the configure callback. Text, Label and
        /// Title are read from it once, and a missing delegate yields null.
        /// </summary>
        public static InputTextResponse InputText(this IDialogService dialogService, object parentViewModel, Action<IInputTextConfig> configure)
        {
            if (dialogService is null)
            {
                throw new ArgumentNullException(nameof(dialogService));
            }
            if (configure is null)
            {
                throw new ArgumentNullException(nameof(configure));
            }
            var config = new InputTextFieldConfig();
            configure.Invoke(config);
            var viewModel = new InputTextViewModel
            {
                Text = config.Text?.Invoke(),
                Label = config.Label?.Invoke(),
                IsMultiline = config.IsMultiline,
                ValidateText = config.ValidateText(),
                DefaultDialogSize = config.IsMultiline
                        ? new Size(320, 250)
                        : new Size(320, 150)
            };
            // The OK button is enabled only while the view model has no validation errors and
            // CanOk does not return false. For example, with no CanOk delegate the expression is
            // null != false, which is true, so OK stays enabled. A CanOk that returns false for
            // the current text disables it.
            var result = dialogService.ShowDialog(new[] {
                    new UICommand(MessageBoxResult.OK, config.OkButtonTitle(), new DelegateCommand(() => { }, () => !viewModel.HasErrors && config.CanOk()?.Invoke(viewModel.Text) != false), isDefault: true, isCancel: false),
                    new UICommand(MessageBoxResult.Cancel, config.CancelButtonTitle(), null, isDefault: false, isCancel: true)
                },
                config.Title?.Invoke(), DockingNames.InputTextView, viewModel, null, parentViewModel);
            // Only an OK result carries the edited text back. Cancel or closing the window returns
            // a new InputTextResponse with no properties set.
            return result.GetMessageBoxResult() == MessageBoxResult.OK
                    ? new InputTextResponse
                    {
                        IsOk = true,
                        Text = viewModel.Text,
                    }
                    : new InputTextResponse();
        }

        /// <summary>
        /// Builds the message box view model from the values collected by configure, including URL
        /// handlers passed as SchemaActions. It returns the chosen UICommand so callers can map it
        /// with GetMessageBoxResult.
        /// </summary>
        public static UICommand ShowMessageBox(this IDialogService dialogService, object parentViewModel, Action<ICustomMessageBoxConfig> configure)
        {
            if (dialogService is null)
            {
                throw new ArgumentNullException(nameof(dialogService));
            }
            if (configure is null)
            {
                throw new ArgumentNullException(nameof(configure));
            }
            var config = new CustomMessageBoxConfig();
            configure.Invoke(config);
            var viewModel = new CustomMessageBoxViewModel()
            {
                Icon = config.Icon(),
                Message = config.Message(),
                Commands = config.Commands(),
                Title = config.Caption(),
                SchemaActions = config.UrlHandlers()
            };
            return dialogService.ShowDialog(viewModel.Commands, viewModel.Title, DockingNames.MessageBoxView, viewModel, null, parentViewModel);
        }

        /// <summary>
        /// Copies every option from the configuration into ClosingWorkspaceViewModel. A null panel
        /// list becomes an empty collection.
        /// </summary>
        public static ClosingWorkspaceResponse ShowClosingWorkspaceDialog(this IDialogService dialogService, object parentViewModel, System.Action<IClosingWorkspaceConfig> configure)
        {
            var config = new ClosingWorkspaceConfig();
            configure.Invoke(config);
            var viewModel = new ClosingWorkspaceViewModel
            {
                ItemsSource = new ObservableCollection<ClosingPanelInfo>(config.GetPanels() ?? Array.Empty<ClosingPanelInfo>()),
                Title = config.GetTitle(),
                AllowTitle = config.GetAllowTitle(),
                Message = config.GetMessage(),
                NeedRewriteWorkspace = config.GetNeedRewriteWorkspace(),
                NeedSaveCurrentWorkspace = config.GetNeedSaveCurrentWorkspace(),
                AllowNeedSaveCurrentWorkspace = config.GetAllowNeedSaveCurrentWorkspace(),
                NeedMergeWorkspace = config.GetNeedMergeWorkspace(),
                NeedRenameWorkspace = config.GetNeedRenameWorkspace(),
                AllowMergeWorkspace = config.GetAllowMergeWorkspace(),
                AllowCurrentWorkspaceName = config.GetAllowCurrentWorkspaceName(),
                AllowPanels = config.GetAllowPanels(),
                AllowRewriteWorkspace = config.GetAllowRewriteWorkspace(),
                ShowLongLoadingMessage = config.GetShowLongLoadingMessage(),
                OpeningWorkspace = config.GetOpeningWorkspace(),
                CurrentWorkspaceName = config.GetCurrentWorkspaceName(),
                RewriteWorkspaceName = config.GetRewriteWorkspaceName(),
                AllowNewWorkspaceName = config.GetAllowNewWorkspaceName(),
                NewWorkspaceName = config.GetNewWorkspaceName(),
                NewWorkspaceNameLabel = config.GetNewWorkspaceNameLabel(),
                AllowLoadWorkspace = config.GetAllowLoadWorkspace(),
                LoadWorkspaceMessage = config.GetLoadWorkspaceMessage()
            };
            // This option changes only the button captions to Yes/No. The underlying results stay
            // OK and Cancel, so the check below works for both caption sets.
            bool openingWorkspace = config.GetUseYesNoButtons();
            // Commands are assigned after the view model exists because the OK button's CanExecute
            // reads viewModel.IsValid, which keeps OK disabled until the dialog state is valid.
            viewModel.Commands = new[]
            {
                new UICommand(MessageBoxResult.OK, openingWorkspace ? Strings.YesButton : Strings.OKButton, new DelegateCommand(() => { }, () => viewModel.IsValid), isDefault: true, isCancel: false),
                new UICommand(MessageBoxResult.Cancel, openingWorkspace ? Strings.NoButton : Strings.CancelButton, null, isDefault: false, isCancel: true)
            };
            // The rewrite message is fetched only when rewriting is allowed; otherwise
            // RewriteWorkspaceMessage keeps its default.
            if (viewModel.AllowRewriteWorkspace)
            {
                viewModel.RewriteWorkspaceMessage = config.GetRewriteWorkspaceMessage();
            }
            var result = dialogService.ShowDialog(viewModel.Commands, config.GetDialogTitle(), DockingNames.ClosingWorkspace, viewModel, null, parentViewModel);
            // The response is read from the view model after the dialog closes, so it holds the
            // user's edits rather than the initial configuration. A non-OK result returns an empty
            // response.
            return result.GetMessageBoxResult() == MessageBoxResult.OK
                    ? new ClosingWorkspaceResponse
                    {
                        IsOk = true,
                        RewriteWorkspaceName = viewModel.RewriteWorkspaceName,
                        CurrentWorkspaceName = viewModel.CurrentWorkspaceName,
                        NeedSaveCurrentWorkspace = viewModel.NeedSaveCurrentWorkspace,
                        NeedMergeWorkspace = viewModel.NeedMergeWorkspace,
                        NeedRenameWorkspace = viewModel.NeedRenameWorkspace,
                        NeedRewriteWorkspace = viewModel.NeedRewriteWorkspace,
                        AllowCurrentWorkspaceName = viewModel.AllowCurrentWorkspaceName,
                        NewWorkpaceName = viewModel.NewWorkspaceName,
                        LoadWorkspace = viewModel.LoadWorkspace
                    }
                    : new ClosingWorkspaceResponse();
        }

        /// <summary>
        /// Shows a DXDialogWindow whose view model comes from viewModelFactory. The factory runs on
        /// a background task while the view is resolved on the calling thread. Commands come from
        /// commandsFactory, and onInitialize can adjust the window and context before it appears.
        /// </summary>
        public static UICommand ShowDialogAndCreateViewModel<TViewModel>(this IDialogServiceEx dialogService, string title,
            string documentType, Func<TViewModel> viewModelFactory, object rootParameter = null,
            object parentResolver = null, Func<TViewModel, UICommand[]> commandsFactory = null,
            Window owner = null, Action<Window, TViewModel> onInitialize = null) where TViewModel : class
        {
            if (dialogService is null)
            {
                throw new ArgumentNullException(nameof(dialogService));
            }
            if (title is null)
            {
                throw new ArgumentNullException(nameof(title));
            }
            if (documentType is null)
            {
                throw new ArgumentNullException(nameof(documentType));
            }
            if (viewModelFactory is null)
            {
                throw new ArgumentNullException(nameof(viewModelFactory));
            }
            // Claims the flag atomically. If a dialog is already showing, the call only logs a
            // warning and returns an empty UICommand without opening anything.
            if (Interlocked.CompareExchange(ref isShowingDialog, 1, 0) > 0)
            {
                LoggerHelper.LogWarn(nameof(CommonDialogsExtensions), LoggerHelper.TryShowingMoreThanOneDialogMessage, Array.Empty<object>());
                return new UICommand();
            }

            LoggerHelper.LogInfo(nameof(CommonDialogsExtensions), LoggerHelper.LoadingDialogViewModelBackgroundMessage, documentType);
            // Starts the factory on the thread pool so that building the view model overlaps with
            // resolving the view and dialog below. Initilaize waits for it through GetResultSync.
            var backTask = Task.Run(viewModelFactory);
            var view = (FrameworkElement)ViewLocator.Default.ResolveView(documentType);
            var dialog = dialogService.Resolve<DXDialogWindow>();
            // The owner is chosen in order: the explicit owner, then the service's owner, then the
            // application's main window.
            Window ownerWindow = owner ?? dialogService.GetOwner() ?? Application.Current.MainWindow;
            try
            {
                Initilaize(dialog, view, ownerWindow, title, rootParameter, parentResolver, commandsFactory, onInitialize, backTask);
                LoggerHelper.LogInfo(nameof(CommonDialogsExtensions), LoggerHelper.PreShowingDialogViewMessage, documentType);
                dialogService.PreShowCommand?.TryExecute(null);
                // Blocks until the dialog closes and returns the command that closed it.
                return dialog.ShowDialogWindow();
            }
            finally
            {
                LoggerHelper.LogInfo(nameof(CommonDialogsExtensions), LoggerHelper.PostShowingDialogViewMessage, documentType);
                // Detaching content and owner releases the view and the owner window from the
                // resolved dialog instance. Resetting the flag last lets the next dialog open only
                // after this cleanup.
                dialog.Content = null;
                dialog.Owner = null;
                dialogService.PostShowCommand?.TryExecute(null);
                Interlocked.Exchange(ref isShowingDialog, 0);
            }
        }

        /// <summary>
        /// Runs inside BeginInit/EndInit on both view and dialog so that property changes are
        /// batched until setup finishes. Any exception is logged and not rethrown, so the caller
        /// still shows the dialog after a failed setup.
        /// </summary>
        private static void Initilaize<TViewModel>(DXDialogWindow dialog, FrameworkElement view, Window owner, string title, object parameter, object parentViewModel, Func<TViewModel, UICommand[]> commandsFactory, Action<Window, TViewModel> onInitialize, Task<TViewModel> backTask) where TViewModel : class
        {
            view.BeginInit();
            dialog.BeginInit();
            try
            {
                // Clearing DataContext first keeps the dialog from using an earlier context while
                // title, content and owner are set.
                dialog.DataContext = null;
                dialog.Title = title;
                dialog.Content = view;
                dialog.Owner = owner;
                // Records the owner's Topmost state. A null owner stores false, which
                // DefaultDialogIsVisibleChanged later treats as not topmost.
                SetTopmost(dialog, owner?.Topmost ?? false);
                // Blocks here until the background factory finishes. A faulted or canceled task
                // gives null as the context.
                TViewModel context = backTask.GetResultSync();
                view.DataContext = context;
                dialog.DataContext = context;
                // The command factory receives the finished context; without a factory the dialog
                // gets an empty command list.
                dialog.CommandsSource = commandsFactory?.Invoke(context) ?? Array.Empty<UICommand>();
                if (parentViewModel != null)
                {
                    context.SetParentViewModel(parentViewModel);
                }
                if (parameter != null)
                {
                    if (context is ISupportParameter service)
                    {
                        service.Parameter = parameter;
                    }
                }
                // Применим размер диалога, если он был указан
                if (context is IWithDefaultDialogSize s)
                {
                    dialog.Width = s.DefaultDialogSize.Width;
                    dialog.Height = s.DefaultDialogSize.Height;
                }
                DefaultDialogWindowSetCenter(dialog, owner);
                // The handler applies the topmost state once the window becomes visible and
                // removes itself when the window is hidden.
                dialog.IsVisibleChanged += DefaultDialogIsVisibleChanged;
                onInitialize?.Invoke(dialog, context);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(nameof(CommonDialogsExtensions), LoggerHelper.SomeExceptionDuringShowingDialogViewMessage, ex, true);
            }
            finally
            {
                view.EndInit();
                dialog.EndInit();
            }
        }

        /// <summary>
        /// When the window becomes visible, its native handle exists, so the z-order can be set.
        /// SetWindowPos moves it into the topmost band when the stored Topmost value is true, and
        /// into the non-topmost band for false or null. The zero position and size are ignored
        /// because of the IgnoreMove and IgnoreResize flags.
        /// </summary>
        private static void DefaultDialogIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isHandled = true;
            var window = (Window)sender;
            // On hiding, the handler unsubscribes itself so a reused window does not keep it
            // attached.
            if (e.NewValue is bool isVisible && !isVisible)
            {
                window.IsVisibleChanged -= DefaultDialogIsVisibleChanged;
                return;
            }
            var value = GetTopmost(window);
            var handle = new System.Windows.Interop.WindowInteropHelper((Window)sender).Handle;
            Utils.Xaml.Win32.NativeMethods.SetWindowPos(
                handle,
                value == isHandled ? Utils.Xaml.Win32.NativeMethods.HWND_TOPMOST : Utils.Xaml.Win32.NativeMethods.HWND_NOTOPMOST,
                0, 0, 0, 0, SetWindowPosFlags.IgnoreMove | SetWindowPosFlags.IgnoreResize | SetWindowPosFlags.IgnoreMove | SetWindowPosFlags.IgnoreResize | SetWindowPosFlags.ShowWindow);
        }

        /// <summary>
        /// Centres the dialog on the owner, or on the primary screen's working area when there is
        /// no owner. For example, with owner bounds Left 100 and Width 1000 and a dialog Width of
        /// 320, Left becomes 100 + 500 - 160 = 440.
        /// </summary>
        private static void DefaultDialogWindowSetCenter(Window dialog, Window topWindow)
        {
            Rect ownerBounds = GetOwnerBounds(dialog, topWindow);
            dialog.Top = ownerBounds.Top + (ownerBounds.Height / 2d) - (dialog.Height / 2d);
            dialog.Left = ownerBounds.Left + (ownerBounds.Width / 2d) - (dialog.Width / 2d);
            // Only an owned dialog is pulled back onto the owner's screen. The unowned case is
            // already centred inside the primary working area.
            if (topWindow != null)
            {
                DefaultDialogWindowFitOnScreen(dialog, topWindow);
            }
        }

        /// <summary>
        /// Both branches start from a rectangle in screen device coordinates, from the primary
        /// screen's WorkingArea or the Win32 GetWindowRect of the parent. Each is passed through
        /// GetScaledRectFromDevice before being compared with the dialog's Left, Top, Width and
        /// Height.
        /// </summary>
        private static Rect GetOwnerBounds(Window dialog, Window parentWindow)
        {
            if (parentWindow == null)
            {
                System.Drawing.Rectangle primaryScreenArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                var workscreenRect = new Rect(primaryScreenArea.X, primaryScreenArea.Y, primaryScreenArea.Width, primaryScreenArea.Height);
                return dialog.GetScaledRectFromDevice(workscreenRect);
            }
            else
            {
                var hwnd = new System.Windows.Interop.WindowInteropHelper(parentWindow);
                var lpRect = default(DevExpress.Xpf.Core.NativeMethods.RECT);
                DevExpress.Xpf.Core.NativeMethods.GetWindowRect(hwnd.Handle, ref lpRect);
                return dialog.GetScaledRectFromDevice(new Rect(lpRect.left, lpRect.top, lpRect.Width, lpRect.Height));
            }
        }

        /// <summary>
        /// Uses the work area of the owner's screen and lets FitOnScreen return a corrected
        /// top-left point for the dialog's current size. Only Left and Top change.
        /// </summary>
        private static void DefaultDialogWindowFitOnScreen(Window dialog, Window ownerWindow)
        {
            var screenRect = ownerWindow.GetScreenWorkArea();
            Point screenPoint = ownerWindow.FitOnScreen(new Point(dialog.Left, dialog.Top), new Size(dialog.Width, dialog.Height), screenRect, false);
            dialog.Left = screenPoint.X;
            dialog.Top = screenPoint.Y;
        }

        /// <summary>
        /// Returns a task's result on the calling thread. A completed task returns its result at
        /// once. Faulted or canceled tasks return default without rethrowing their exception. Any
        /// other status waits, and if the task then fails, Wait throws an AggregateException.
        /// </summary>
        public static TResult GetResultSync<TResult>(this Task<TResult> task)
        {
            switch (task.Status)
            {
                case TaskStatus.RanToCompletion:
                    return task.Result;
                case TaskStatus.Faulted:
                case TaskStatus.Canceled:
                    return default;
                default:
                    task.Wait();
                    return task.Result;
            }
        }

        public static DialogResult<LayoutViewModel> AddLayout(this IDialogService dialogService, WorkspaceViewModel workspace, object parentViewModel, bool activateLayout = true)
        {
            if (dialogService is null)
            {
                throw new ArgumentNullException(nameof(dialogService));
            }
            if (workspace is null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }
            // If the current layout is not the main one, a new layout is created with a
            // 32-hex-digit GUID id (format N, no dashes) and the default name. If it is the main
            // layout, that same instance is renamed and added.
            var layout = !workspace.CurrentLayout.IsMain
                    ? new LayoutViewModel(new LayoutSettings { Id = Guid.NewGuid().ToString("N"), Name = Strings.DefaultLayoutName })
                    : workspace.CurrentLayout;
            // Validation is delegated to the workspace, so name rules such as uniqueness live
            // there and the input dialog only reports the result.
            Func<string, System.Windows.Controls.ValidationResult> valiadateFunc = (text) => { return workspace.ValidateLayoutName(text); };
            InputTextResponse result = dialogService.InputText(parentViewModel, (config) => config
                        .Label(Strings.Name)
                        .Title(Strings.AddNewLayoutTitle)
                        .Text(Strings.DefaultLayoutName)
                        .OnValidateText(valiadateFunc));
            // On cancel nothing is added and the returned DialogResult has IsOk unset.
            if (!result.IsOk)
            {
                return new DialogResult<LayoutViewModel>();
            }
            // The name is written to both the view model and its Model settings so that they stay
            // in step.
            layout.Name = result.Text;
            layout.Model.Name = result.Text;
            workspace.AddLayout(layout, activateLayout);
            return new DialogResult<LayoutViewModel>()
            {
                IsOk = true,
                Result = layout
            };
        }

        public static bool RenameLayout(this IDialogService dialogService, WorkspaceViewModel workspace, string layoutId, object parentViewModel)
        {
            if (dialogService is null)
            {
                throw new ArgumentNullException(nameof(dialogService));
            }
            if (workspace is null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }
            if (layoutId is null)
            {
                throw new ArgumentNullException(nameof(layoutId));
            }
            // Looks up the layout by id. An unknown id returns false without opening any dialog.
            LayoutViewModel layout = workspace.LayoutsSource.FirstOrDefault(l => l.Id == layoutId);
            if (layout == null)
            {
                return false;
            }
            // Unlike AddLayout, the layout's own Id is passed to ValidateLayoutName along with the
            // text.
            Func<string, System.Windows.Controls.ValidationResult> valiadateFunc = (text) => { return workspace.ValidateLayoutName(text, layout.Id); };
            // The input starts with the current name, and the layout is changed only after OK.
            InputTextResponse result = dialogService.InputText(parentViewModel, (config) => config
                       .Title(Strings.RenameLayoutTitle)
                       .Label(Strings.Name)
                       .Text(layout.Name)
                       .OnValidateText(valiadateFunc));
            if (!result.IsOk)
            {
                return false;
            }
            layout.Name = result.Text;
            layout.Model.Name = result.Text;
            return true;
        }

        /// <summary>
        /// Opens the workspace editor with the WorkspaceSettings object itself as the dialog's view
        /// model. Returns true only when the user confirms with OK.
        /// </summary>
        public static bool ShowWorkspaceEditor(this IDialogService dialogService, WorkspaceSettings workspace, object parentViewModel)
        {
            if (dialogService is null)
            {
                throw new ArgumentNullException(nameof(dialogService));
            }
            if (workspace is null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }
            LoggerHelper.LogInfo(nameof(CommonDialogsExtensions), $"Opening the workspace editorfor the \"{workspace.Name}\" workspace", Array.Empty<object>());
            UICommand result = dialogService.ShowDialog(
                new[]
                {
                    new UICommand(MessageBoxResult.OK, Strings.OKButton, null, isDefault: true, isCancel: false),
                    new UICommand(MessageBoxResult.Cancel, Strings.CancelButton, null, isDefault: false, isCancel: true)
                }, Strings.WorkspaceEditorTitle.Put(workspace.Name), DockingNames.WorkspaceEditorView, workspace, parentViewModel);
            return result.GetMessageBoxResult() == MessageBoxResult.OK;
        }

        /// <summary>
        /// The only button is a cancel-style Close command, so the manager has no result and the
        /// method returns nothing.
        /// </summary>
        public static void ShowWorkspaceManage(this IDialogService dialogService, WorkspaceViewModel workspace, object parentViewModel)
        {
            dialogService.ShowDialog(new[]
            {
                new UICommand(DockingNames.CloseWorkspaceManagerCommand, Strings.CloseButton, null, isDefault: false, isCancel: true),
            }, Strings.WorkspaceManagerTitle.Put(workspace.Name),
                        DockingNames.WorkspaceManagerView, workspace, parentViewModel);
        }

        public static bool DeleteLayout(this IDialogService dialogService, WorkspaceViewModel workspace, LayoutViewModel layout, object parentViewModel)
        {
            if (dialogService is null)
            {
                throw new ArgumentNullException(nameof(dialogService));
            }
            if (workspace is null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }
            if (layout is null)
            {
                throw new ArgumentNullException(nameof(layout));
            }
            // Collects the panels that belong to this layout and asks each one to close with the
            // RemoveParentLayout reason; the resulting ClosingPanelInfo items feed the
            // confirmation dialog.
            ClosingPanelInfo[] panels = workspace.PanelsSource.Where(p => p.LayoutId == layout.Id).RequestClosing(CloseReason.RemoveParentLayout).ToArray();
            // With panels present, the panel list dialog replaces the plain Yes/No question.
            // Either way the layout is deleted only after a Yes.
            if (panels.Any())
            {
                // Панели есть
                bool result = dialogService.ShowClosingPanelsDialog(parentViewModel,
                            new ClosingPanelsConfig() { Panels = panels, Title = Strings.DeleteLayoutTitle, Message = Strings.DeleteLayoutWithPanelsMessage });
                if (!result)
                {
                    return false;
                }
                workspace.DeleteLayout(layout);
                return true;
            }
            // Without panels a plain Yes/No question box is shown. Any answer other than Yes,
            // including closing the box, keeps the layout.
            MessageBoxResult messageBoxResult = dialogService.ShowMessageBox(parentViewModel,
                        (config) => config
                            .Message(Strings.DeleteLayoutMessage.Put(layout.Name))
                            .Caption(Strings.DeleteLayoutTitle)
                            .Buttons(MessageBoxButton.YesNo)
                            .Icon(MessageBoxImage.Question)).GetMessageBoxResult();
            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return false;
            }
            workspace.DeleteLayout(layout);
            return true;
        }
    }
}
