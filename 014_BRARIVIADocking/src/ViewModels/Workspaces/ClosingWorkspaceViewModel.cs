using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using Utils.Common;

namespace BRARIVIA.Docking.ViewModels.Workspaces
{
    /// <summary>
    /// Модель представления запроса при закрытии рабочей области
    /// </summary>
    public class ClosingWorkspaceViewModel : NotifyDataErrorInfoViewModel
    {
        /// <summary>
        /// Имена уже существующих рабочих областей
        /// </summary>
        private IEnumerable<string> _existedWorkspaces;
        
        /// <summary>
        /// Режим подстройки размера окна под содержимое
        /// </summary>
        private SizeToContent _sizeToContent;
        
        /// <summary>
        /// Режим изменения размера окна
        /// </summary>
        private ResizeMode _resizeMode;
        
        /// <summary>
        /// Признак необходимости заголовка окна
        /// </summary>
        private bool _allowTitle;
        
        /// <summary>
        /// Заголовок окна
        /// </summary>
        private string? _title;
        
        /// <summary>
        /// Текст запроса
        /// </summary>
        private string? _message;
        
        /// <summary>
        /// Доступные действия
        /// </summary>
        private IEnumerable<UICommand> _commands;
        
        /// <summary>
        /// Источник данных
        /// </summary>
        private ObservableCollection<ClosingPanelInfo> _itemsSource;
        
        /// <summary>
        /// Признак необходимости имени для новой рабочей области
        /// </summary>
        private bool _allowNewWorkspaceName;
        
        /// <summary>
        /// Имя новой рабочей области
        /// </summary>
        private string? _newWorkspaceName;
        
        /// <summary>
        /// Заголовок поля ввода имени рабочей области
        /// </summary>
        private string? _newWorkspaceNameLabel;
        
        /// <summary>
        /// Признак необходимости возможности сохранения текущей рабочей области
        /// </summary>
        private bool _allowCurrentWorkspaceName;
        
        /// <summary>
        /// Имя текущей рабочей области
        /// </summary>
        private string? _currentWorkspaceName;

        /// <summary>
        /// Признак необходимости сохранения текущей рабочей области
        /// </summary>
        private bool _needSaveCurrentWorkspace;

        /// <summary>
        /// Признак необходимости возможности перезаписи существующей рабочей области
        /// </summary>
        private bool _allowRewriteWorkspace;

        /// <summary>
        /// Признак необходимости долго загрузки
        /// </summary>
        private bool _showLongLoadingMessage;

        /// <summary>
        /// Необходимость перезаписи существующей рабочей области
        /// </summary>
        private bool _needRewriteWorkspace;
        
        /// <summary>
        /// Имя существующей рабочей области
        /// </summary>
        private string? _rewriteWorkspaceName;
        
        /// <summary>
        /// Признак необходимости возможности слияния существующих рабочих областей
        /// </summary>
        private bool _allowMergeWorkspace;
        
        /// <summary>
        /// Необходимость слияния существующих рабочих областей
        /// </summary>
        private bool _needMergeWorkspace;
        
        /// <summary>
        /// Признак необходимости панелей
        /// </summary>
        private bool _allowPanels;
        
        /// <summary>
        /// Графическое представление иконки
        /// </summary>
        private ImageSource? _iconSource;
        
        /// <summary>
        /// Иконка
        /// </summary>
        private MessageBoxImage _icon;
        
        /// <summary>
        /// Текст сообщения для перезаписи
        /// </summary>
        private string? _rewriteWorkspaceMessage;
        
        /// <summary>
        /// Признак необходимости переименования
        /// </summary>
        private bool _needRenameWorkspace;
        
        /// <summary>
        /// Открываемая область
        /// </summary>
        private WorkspaceSettings? _openingWorkspace;
        
        /// <summary>
        /// Признак необходимости сохранения текущей рабочей области
        /// </summary>
        private bool _allowNeedSaveCurrentWorkspace;

        /// <summary>
        /// Признак необходимости загрузки рабочей области
        /// </summary>
        private bool _allowLoadWorkspace;
        
        /// <summary>
        /// Необходимость загрузки рабочей области
        /// </summary>
        private bool _loadWorkspace = true;
        
        /// <summary>
        /// Текст сообщения о загрузке рабочей области
        /// </summary>
        private string? _loadWorkspaceMessage;
        
        /// <summary>
        /// Конструктор
        /// </summary>
        public ClosingWorkspaceViewModel()
        {
            // An empty list until OnLoadedAsync fills it, so validation before loading never fails
            // on a null list.
            _existedWorkspaces = new List<string>();
            // The window sizes itself to its content and cannot be resized by default. Callers can
            // change either property before showing it.
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            // The collection starts empty rather than null, so bindings to the panel list work
            // even when no panels are shown.
            ItemsSource = new ObservableCollection<ClosingPanelInfo>();
            // A question icon is the default because the dialog asks the user what to do with the
            // layout.
            Icon = MessageBoxImage.Question;

            CopyCommand = new DelegateCommand(Copy);
            OnLoadedCommand = new AsyncCommand(OnLoadedAsync);
            // The command can run only when a workspace to open has been given;
            // OpenWorkspaceEditor relies on that when it uses OpeningWorkspace without a null
            // check.
            OpenWorkspaceEditorCommand = new DelegateCommand(OpenWorkspaceEditor, () => OpeningWorkspace is not null);
        }
        
        /// <summary>
        /// Режим подстройки размера окна под содержимое
        /// </summary>
        public SizeToContent SizeToContent
        {
            get => _sizeToContent;
            set => SetProperty(ref _sizeToContent, value);
        }
        
        /// <summary>
        /// Режим изменения размера окна
        /// </summary>
        public ResizeMode ResizeMode
        {
            get => _resizeMode;
            set => SetProperty(ref _resizeMode, value);
        }
        
        /// <summary>
        /// Признак необходимости заголовка окна
        /// </summary>
        public bool AllowTitle
        {
            get => _allowTitle;
            set => SetProperty(ref _allowTitle, value);
        }

        /// <summary>
        /// Заголовок окна
        /// </summary>
        public string? Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        
        /// <summary>
        /// Текст запроса
        /// </summary>
        public string? Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }
        
        /// <summary>
        /// Доступные действия
        /// </summary>
        public IEnumerable<UICommand>? Commands
        {
            get => _commands;
            set => SetProperty(ref _commands, value);
        }

        /// <summary>
        /// Источник данных
        /// </summary>
        public ObservableCollection<ClosingPanelInfo> ItemsSource
        {
            get => _itemsSource;
            set => SetProperty(ref _itemsSource, value);
        }
        
        /// <summary>
        /// Признак необходимости имени для новой рабочей области
        /// </summary>
        public bool AllowNewWorkspaceName
        {
            get => _allowNewWorkspaceName;
            set => SetProperty(ref _allowNewWorkspaceName, value);
        }
        
        /// <summary>
        /// Имя новой рабочей области
        /// </summary>
        public string? NewWorkspaceName
        {
            get => _newWorkspaceName;
            // Every assignment is validated right away, so errors update as the user types. The
            // list of saved names is only complete after OnLoadedAsync has run.
            set => SetValidatableProperty(ref _newWorkspaceName, value, c => ValidateWorkspaceName(c, nameof(NewWorkspaceName)));
        }
        
        /// <summary>
        /// Заголовок поля ввода имени рабочей области
        /// </summary>
        public string? NewWorkspaceNameLabel
        {
            get => _newWorkspaceNameLabel;
            set => SetProperty(ref _newWorkspaceNameLabel, value);
        }
        
        /// <summary>
        /// Признак необходимости возможности сохранения текущей рабочей области
        /// </summary>
        public bool AllowCurrentWorkspaceName
        {
            get => _allowCurrentWorkspaceName;
            set => SetProperty(ref _allowCurrentWorkspaceName, value);
        }
        
        /// <summary>
        /// Имя текущей рабочей области
        /// </summary>
        public string? CurrentWorkspaceName
        {
            get => _currentWorkspaceName;
            set => SetValidatableProperty(ref _currentWorkspaceName, value, c => ValidateWorkspaceName(c, nameof(CurrentWorkspaceName)));
        }
        
        /// <summary>
        /// Признак необходимости сохранения текущей рабочей области
        /// </summary>
        public bool NeedSaveCurrentWorkspace
        {
            get => _needSaveCurrentWorkspace;
            set => SetProperty(ref _needSaveCurrentWorkspace, value, () =>
            {
                // When the user turns saving on with no name, the name is set to an empty string.
                // This runs the validator, so the empty name shows an error at once instead of
                // waiting for the user to type.
                if (!value || !CurrentWorkspaceName.IsNullOrWhiteSpace())
                    return;
                
                CurrentWorkspaceName = string.Empty;
            });
        }

        /// <summary>
        /// Признак необходимости возможности перезаписи существующей рабочей области
        /// </summary>
        public bool AllowRewriteWorkspace
        {
            get => _allowRewriteWorkspace;
            set => SetProperty(ref _allowRewriteWorkspace, value);
        }

        /// <summary>
        /// Признак необходимости долго загрузки
        /// </summary>
        public bool ShowLongLoadingMessage
        {
            get => _showLongLoadingMessage;
            set => SetProperty(ref _showLongLoadingMessage, value);
        }

        #region Need rewrite workspace

        /// <summary>
        /// Необходимость перезаписи существующей рабочей области
        /// </summary>
        public bool NeedRewriteWorkspace
        {
            get => _needRewriteWorkspace;
            set => SetProperty(ref _needRewriteWorkspace, value);
        }
        
        /// <summary>
        /// Имя существующей рабочей области
        /// </summary>
        public string? RewriteWorkspaceName
        {
            get => _rewriteWorkspaceName;
            set => SetValidatableProperty(ref _rewriteWorkspaceName, value, c => ValidateWorkspaceName(c, nameof(RewriteWorkspaceName)));
        }
        
        /// <summary>
        /// Признак необходимости возможности слияния существующих рабочих областей
        /// </summary>
        public bool AllowMergeWorkspace
        {
            get => _allowMergeWorkspace;
            set => SetProperty(ref _allowMergeWorkspace, value);
        }
        
        /// <summary>
        /// Необходимость слияния существующих рабочих областей
        /// </summary>
        public bool NeedMergeWorkspace
        {
            get => _needMergeWorkspace;
            set => SetProperty(ref _needMergeWorkspace, value);
        }
        
        /// <summary>
        /// Признак необходимости панелей
        /// </summary>
        public bool AllowPanels
        {
            get => _allowPanels;
            set => SetProperty(ref _allowPanels, value);
        }
        
        /// <summary>
        /// Графическое представление иконки
        /// </summary>
        public ImageSource? IconSource
        {
            get => _iconSource;
            set => SetProperty(ref _iconSource, value);
        }
        
        /// <summary>
        /// Иконка
        /// </summary>
        public MessageBoxImage Icon
        {
            get => _icon;
            // IconSource is rebuilt on every icon change, so the constructor setting Icon to
            // Question also fills IconSource. Views should bind to IconSource and not convert Icon
            // themselves.
            set => SetProperty(ref _icon, value, () => IconSource = value.ToSvgImageSource());
        }
        
        /// <summary>
        /// Текст сообщения для перезаписи
        /// </summary>
        public string? RewriteWorkspaceMessage
        {
            get => _rewriteWorkspaceMessage;
            set => SetProperty(ref _rewriteWorkspaceMessage, value);
        }
        
        /// <summary>
        /// Признак необходимости переименования
        /// </summary>
        public bool NeedRenameWorkspace
        {
            get => _needRenameWorkspace;
            set => SetProperty(ref _needRenameWorkspace, value, () =>
            {
                // This does the same for the rename field: turning renaming on with a blank name
                // sets it to an empty string, so validation runs and IsValid reflects the missing
                // name.
                if (!value || !RewriteWorkspaceName.IsNullOrWhiteSpace())
                    return;
                
                RewriteWorkspaceName = string.Empty;
            });
        }
        
        #endregion
        
        /// <summary>
        /// Признак корректности данных
        /// </summary>
        public bool IsValid =>
            (!AllowNewWorkspaceName || !(GetErrors(nameof(NewWorkspaceName))?.Cast<object>() ?? Enumerable.Empty<object>()).Any()) &&
            (
                !NeedSaveCurrentWorkspace ||
                !AllowCurrentWorkspaceName ||
                !(GetErrors(nameof(CurrentWorkspaceName))?.Cast<object>() ?? Enumerable.Empty<object>()).Any()
            ) &&
            (
                !AllowRewriteWorkspace ||
                !NeedRenameWorkspace ||
                !(GetErrors(nameof(RewriteWorkspaceName))?.Cast<object>() ?? Enumerable.Empty<object>()).Any()
            );
        
        /// <summary>
        /// Признак необходимости сохранения текущей рабочей области
        /// </summary>
        public bool AllowNeedSaveCurrentWorkspace
        {
            get => _allowNeedSaveCurrentWorkspace;
            set => SetProperty(ref _allowNeedSaveCurrentWorkspace, value);
        }
        
        /// <summary>
        /// Открываемая область
        /// </summary>
        public WorkspaceSettings? OpeningWorkspace
        {
            get => _openingWorkspace;
            // This setter does not raise a change notification, and OpenWorkspaceEditorCommand's
            // CanExecute depends on this value. Set it before the view binds, or the command's
            // enabled state may stay out of date.
            set => _openingWorkspace = value;
        }

        /// <summary>
        /// Признак необходимости загрузки рабочей области
        /// </summary>
        public bool AllowLoadWorkspace
        {
            get => _allowLoadWorkspace;
            set => SetProperty(ref _allowLoadWorkspace, value);
        }

        /// <summary>
        /// Необходимость загрузки рабочей области
        /// </summary>
        public bool LoadWorkspace
        {
            get => _loadWorkspace;
            set => SetProperty(ref _loadWorkspace, value);
        }
        
        /// <summary>
        /// Текст сообщения о загрузке рабочей области
        /// </summary>
        public string? LoadWorkspaceMessage
        {
            get => _loadWorkspaceMessage;
            set => SetProperty(ref _loadWorkspaceMessage, value);
        }

        /// <summary>
        /// Проверить имя рабочей области
        /// </summary>
        /// <param name="value">Имя рабочей области</param>
        /// <param name="propertyName">Имя свойства</param>
        /// <returns>Ошибка проверки</returns>
        private ValidationResult ValidateWorkspaceName(string? value, string propertyName)
        {
            // A name is checked against the stored workspaces plus the two other name fields in
            // this dialog, so the current, rewrite and new names must differ from each other as
            // well as from saved layouts. Because of this cross-check, editing one field does not
            // revalidate the other two; their errors stay as they were until they are set again or
            // the dialog loads.
            var workspaceNames = _existedWorkspaces.Concat(GetWorkspaceNames(propertyName));
            
            return value.ValidateWorkspaceName(workspaceNames);
        }

        /// <summary>
        /// Получить значения имен рабочей области для валидации
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <returns>Имена рабочей области, заполненные пользователем</returns>
        private IEnumerable<string> GetWorkspaceNames(string propertyName)
        {
            // The field being validated is left out, so its own value never counts as a duplicate
            // of itself. The other two fields are yielded even when they are null or empty, so
            // ValidateWorkspaceName has to cope with null entries in the list.
            if (propertyName is not nameof(CurrentWorkspaceName))
                yield return CurrentWorkspaceName;
            
            if (propertyName is not nameof(RewriteWorkspaceName))
                yield return RewriteWorkspaceName;
            
            if (propertyName is not nameof(NewWorkspaceName))
                yield return NewWorkspaceName;
        }
        
        /// <summary>
        /// Команда скопирования
        /// </summary>
        public ICommand CopyCommand { get; }
        
        /// <summary>
        /// Скопировать
        /// </summary>
        private void Copy() => this.Copy(Title, Message, Commands?.Select(c => c.Caption?.ToString()) ?? Array.Empty<string>());
        
        /// <summary>
        /// Команда события загрузки
        /// </summary>
        public ICommand OnLoadedCommand { get; }
        
        /// <summary>
        /// Событие загрузки
        /// </summary>
        private async Task OnLoadedAsync()
        {
            // The provider call runs on a worker thread so reading the saved names does not block
            // the window while it loads. Until it finishes, _existedWorkspaces is the empty list
            // set in the constructor, so any check made before then only compares the three dialog
            // fields with each other.
            _existedWorkspaces = await Task.Run(() => this.Resolve<IWorkspaceProvider>().GetNames());
            
            // Names set before loading were checked against an empty list, so they are checked
            // again here once the saved names are known. A field is revalidated only if its
            // section is enabled, matching the flags IsValid looks at.
            if (AllowNewWorkspaceName)
                ValidateProperty(nameof(NewWorkspaceName), NewWorkspaceName, ValidateNewWorkspaceName);
            
            if (AllowCurrentWorkspaceName)
                ValidateProperty(nameof(CurrentWorkspaceName), CurrentWorkspaceName, ValidateCurrentWorkspaceName);
            
            if (AllowRewriteWorkspace)
                ValidateProperty(nameof(RewriteWorkspaceName), RewriteWorkspaceName, ValidateRewriteWorkspaceName);
        }

        /// <summary>
        /// Команда открытия редактора рабочей области
        /// </summary>
        public ICommand OpenWorkspaceEditorCommand { get; }

        /// <summary>
        /// Открыть редактор рабочей области
        /// </summary>
        private void OpenWorkspaceEditor()
        {
            var dialogService = GetService<IDialogService>();
            
            // The workspace is saved only if the editor dialog returns true. Closing or cancelling
            // the editor leaves the stored workspace unchanged.
            if (!dialogService.ShowWorkspaceEditor(OpeningWorkspace!, this))
                return;
            
            this.Resolve<IWorkspaceProvider>().Save(OpeningWorkspace!);
        }

        private ValidationResult ValidateCurrentWorkspaceName(string? value)
            => ValidateWorkspaceName(value, nameof(CurrentWorkspaceName));
        
        private ValidationResult ValidateNewWorkspaceName(string? value)
            => ValidateWorkspaceName(value, nameof(NewWorkspaceName));
        
        private ValidationResult ValidateRewriteWorkspaceName(string? value)
            => ValidateWorkspaceName(value, nameof(RewriteWorkspaceName));
    }
}
