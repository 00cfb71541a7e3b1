using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Layout.Core;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.ViewModels.Panels
{
    /// <summary>
    /// Представляет собой базовый класс для моделей представления панели
    /// </summary>
    public abstract class PanelViewModelBase : ViewModelBase, IPanelViewModel, IMVVMDockingProperties, IDisposable
    {
        #region Fields

        private Func<IPanelViewModel, object> _title;
        private bool _topmost;
        private string _name;
        private string _layoutId;
        private bool? _inLayout;
        private bool _allowAttachDetach;
        private bool _allowSettingsCommand;
        private Size _floatSize;
        private ClosedPanelMessage _closedPanelMessage;
        private TopmostMessage _topmostMessage;
        private bool _showCaptionText;
        private bool _isVisible;
        private object _dataContext;
        private object _contentView;
        private object _toolBar;
        private object _additionalToolBar;
        private bool _isActive;
        private int? _selectedGroup;
        private bool _allowGrouping;
        private BRARIVIA.Docking.Settings.SkipLoadTypes _skipLoadType;
        private bool _skipOnLoad;
        private bool _canSettings = true;
        private string _lockSettingsDescription;
        private string _settingsHotKeyTip;
        private IEnumerable<object> _toolBarItemsSource;
        private IEnumerable<object> _additionalToolBarItemsSource;
        private bool _canSelectGroup = true;
        private string _lockSelectGroupDescription;
        private Action<IPanelViewModel> _closed;
        private Action _mouseEnter;
        private string _id;
        private bool _disableClosingBehavior;
        private readonly string _viewModelKey;
        private bool _isRestored;
        private DataTemplate _captionTemplate;
        private Func<string> _settingsTitle;
        private FloatState? _floatState;
        private Point? _floatLocation;
        private string _targetName;
        private bool _isClone;
        private IPanelViewModel _centerByPanel;
        private Rect? _restoreFloatBounds;
        private PanelSettings _lastSettings;
        private IParameterPanelWrapper _parameterWrapper;
        private ISettingsViewModelFactory _settingsFactory;

        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует экземпляр класса PanelViewModelBase с указанным ключом для viewmodel
        /// </summary>
        /// <param name="viewModelKey">Ключ для viewmodel</param>
        protected PanelViewModelBase(string viewModelKey)
        {
            if (viewModelKey == null)
                throw new ArgumentNullException(nameof(viewModelKey));
            _viewModelKey = viewModelKey;

            // The command is built in the constructor because SettingsCommand has no default
            // value. Its CanExecute reads CanSettings, and CanSettings raises CanExecuteChanged
            // through CanExecuteRaise when it changes.
            SettingsCommand = new DelegateCommand<object>(
                o =>
                {
                    // Resolved on every execution rather than cached, so the service belongs to
                    // whichever view is attached at that moment. If no service is registered under
                    // this key, the next call throws.
                    var dialogService = GetService<IDialogServiceEx>(BRARIVIAServiceKeysExtension.Dockinglayoutpaneldocomunent);
                    // An unset SettingsTitle, or one that returns null, falls back to the
                    // localized default title.
                    var title = SettingsTitle?.Invoke() ?? Strings.Settings;
                    dialogService.ShowDialogAndCreateViewModel<ISettingsViewModel>(
                        title,
                        "BRARIVIADockindDialogWindowTemplate",
                        OnSettingsCreateViewModel,
                        o,
                        this,
                        model => new UICommand[]
                        {
                            new UICommand(null, Strings.CloseButton, (ICommand<CancelEventArgs>)null, false, true)
                        },
                        null,
                        (window, e) =>
                        {
                            // The dialog copies the panel's current topmost state, so a topmost
                            // floating panel does not hide its own settings dialog.
                            e.Topmost = GetService<ICurrentLayoutPanelService>().GetTopmost();
                        });
                }, OnSettingsCanExecute);

            // The command parameter is the LayoutPanel being closed. OnClosing does not read it,
            // but overrides can.
            ClosingCommand = new DelegateCommand<LayoutPanel>(OnClosing);
        }

        #endregion

        #region Events

        /// <summary>
        /// Происходит, когда панель закрывается
        /// </summary>
        public event Action<IPanelViewModel> Closed
        {
            add
            {
                // Lock-free add: combine onto a snapshot and publish it only if the field still
                // holds that snapshot; if another thread changed it in between, retry with the
                // value CompareExchange returned. A plain += here could lose a concurrent
                // subscription.
                var original = _closed;
                Action<IPanelViewModel> expected;
                do
                {
                    expected = original;
                    // Delegate.Combine returns a new delegate and leaves the snapshot unchanged,
                    // so a failed exchange discards nothing already published.
                    var newInvocationList = (Action<IPanelViewModel>)Delegate.Combine(expected, value);
                    original = Interlocked.CompareExchange(ref _closed, newInvocationList, expected);
                } while (!ReferenceEquals(original, expected));
            }
            remove 
            {
                // Same lock-free scheme as add. Removing a handler that is not subscribed leaves
                // the list as it was, and removing the last handler sets the field to null.
                var original = _closed;
                Action<IPanelViewModel> expected;
                do
                {
                    expected = original;
                    var newInvocationList = (Action<IPanelViewModel>)Delegate.Remove(expected, value);
                    original = Interlocked.CompareExchange(ref _closed, newInvocationList, expected);
                } while (!ReferenceEquals(original, expected));
            }
        }

        /// <summary>
        /// Происходит, когда курсор был наведен на элемент
        /// </summary>
        public event Action MouseEnter
        {
            add
            {
                // Same compare-and-swap loop as for Closed, kept separate because the delegate
                // type differs.
                var original = _mouseEnter;
                Action expected;
                do
                {
                    expected = original;
                    var newInvocationList = (Action)Delegate.Combine(expected, value);
                    original = Interlocked.CompareExchange(ref _mouseEnter, newInvocationList, expected);
                } while (!ReferenceEquals(original, expected));
            }
            remove 
            {
                var original = _mouseEnter;
                Action expected;
                do
                {
                    expected = original;
                    var newInvocationList = (Action)Delegate.Remove(expected, value);
                    original = Interlocked.CompareExchange(ref _mouseEnter, newInvocationList, expected);
                } while (!ReferenceEquals(original, expected));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Получает или задает уникальный идентификатор панели
        /// </summary>
        public string Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Получает или устанавливает значение, определяющее, отключено ли поведение закрытия панели
        /// </summary>
        public bool DisableClosingBehavior
        {
            get => _disableClosingBehavior;
            set => _disableClosingBehavior = value;
        }

        /// <summary>
        /// Получает ключ viewmodel
        /// </summary>
        public string ViewModelKey => _viewModelKey;

        /// <summary>
        /// Получает или устанавливает значение, определяющее, была ли панель восстановлена после перезапуска приложения
        /// </summary>
        public bool IsRestored
        {
            get => _isRestored;
            set => _isRestored = value;
        }

        /// <summary>
        /// Получает заголовок панели
        /// </summary>
        public object Title => _title.Invoke(this);

        /// <summary>
        /// Получает или задает шаблон заголовка панели
        /// </summary>
        public DataTemplate CaptionTemplate
        {
            get => _captionTemplate;
            set => _captionTemplate = value;
        }

        public Func<string> SettingsTitle
        {
            get => _settingsTitle;
            set => _settingsTitle = value;
        }

        /// <summary>
        /// Получает или задает состояние окна панели
        /// </summary>
        public FloatState? FloatState
        {
            get => _floatState;
            set => _floatState = value;
        }

        /// <summary>
        /// Получает актуальную позицию окна
        /// </summary>
        public Point? ActualFloatLocation
        {
            get
            {
                var service = GetService<ICurrentLayoutPanelService>();
                var parentFloatGroup = service?.GetParentFloatGroup();
                var actualFloatLocation = parentFloatGroup?.FloatLocation;
                return actualFloatLocation;
            }
        }

        /// <summary>
        /// Получает или задает позицию окна панели
        /// </summary>
        public Point? FloatLocation
        {
            get => _floatLocation;
            set => _floatLocation = value;
        }

        /// <summary>
        /// Получает или задает имя панели-цели при состоянии Docking
        /// </summary>
        public string TargetName
        {
            get => _targetName;
            set => _targetName = value;
        }

        /// <summary>
        /// Получает или задает значение, указывающее, является ли панель клоном как паттерн
        /// </summary>
        public bool IsClone
        {
            get => _isClone;
            set => _isClone = value;
        }

        /// <summary>
        /// Получает или задает имя панели
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, () => Name);
        }

        /// <summary>
        /// Получает или задает идентификатор макета
        /// </summary>
        public string LayoutId
        {
            get => _layoutId;
            set
            {
                var oldValue = _layoutId;
                // oldValue is captured before SetProperty overwrites the field, so the callback
                // receives both values. The callback runs only when the value actually changes.
                SetProperty(ref _layoutId, value, () => LayoutId, () => LayoutIdOnChanged(oldValue, value));
            }
        }

        /// <summary>
        /// Получает или задает значение, указывающее, находится ли панель в макете
        /// </summary>
        public bool? InLayout
        {
            get => _inLayout;
            // The setter is private; InLayout is derived only from LayoutId in LayoutIdOnChanged.
            private set => SetProperty(ref _inLayout, value, () => InLayout);
        }

        /// <summary>
        /// Получает или задает значение, указывающее, разрешено ли присоединение и отсоединение макета
        /// </summary>
        public bool AllowAttachDetachLayout
        {
            get => _allowAttachDetach;
            set => SetProperty(ref _allowAttachDetach, value, nameof(AllowAttachDetachLayout));
        }

        /// <summary>
        /// Получает или задает значение, указывающее, разрешена ли команда настроек
        /// </summary>
        public bool AllowSettingsCommand
        {
            get => _allowSettingsCommand;
            set => SetProperty(ref _allowSettingsCommand, value, nameof(AllowSettingsCommand));
        }

        /// <summary>
        /// Получает или задает размер окна панели
        /// </summary>
        public Size FloatSize
        {
            get => _floatSize;
            set => SetProperty(ref _floatSize, value, () => FloatSize);
        }

        /// <summary>
        /// Получает или задает сообщение о закрытой панели
        /// </summary>
        public ClosedPanelMessage ClosedPanelMessage
        {
            get => _closedPanelMessage;
            set => SetProperty(ref _closedPanelMessage, value, () => ClosedPanelMessage);
        }

        /// <summary>
        /// Получает или задает сообщение о Topmost
        /// </summary>
        public TopmostMessage TopmostMessage
        {
            get => _topmostMessage;
            set => SetProperty(ref _topmostMessage, value, () => TopmostMessage);
        }

        /// <summary>
        /// Получает или задает значение, указывающее, следует ли отображать заголовок панели
        /// </summary>
        public bool ShowCaptionText
        {
            get => _showCaptionText;
            set => SetProperty(ref _showCaptionText, value, () => ShowCaptionText);
        }

        /// <summary>
        /// Получает или задает значение, указывающее, видима ли панель
        /// </summary>
        public bool IsVisible 
        {
            get => _isVisible;
            // The listener in DataContext is notified only on a real change. SetIsVisible also
            // drives the view service directly.
            set => SetProperty(ref _isVisible, value, () => IsVisible, () => IsVisibleOnChanged(value));
        }

        /// <summary>
        /// Получает или задает источник данных для панели
        /// </summary>
        public object DataContext 
        { 
            get => _dataContext; 
            // Each new content gets this panel as its parent view model. Setting null does not
            // detach the previous content.
            set => SetProperty(ref _dataContext, value, () => DataContext, 
                () => { if (_dataContext != null) _dataContext.SetParentViewModel(this); }); 
        }

        /// <summary>
        /// Получает или задает представление контента для панели
        /// </summary>
        public object ContentView 
        { 
            get => _contentView; 
            set => SetProperty(ref _contentView, value, () => ContentView); 
        }

        /// <summary>
        /// Получает или задает панель инструментов для панели
        /// </summary>
        public object ToolBar 
        { 
            get => _toolBar;
            set => SetProperty(ref _toolBar, value, () => ToolBar); 
        }

        /// <summary>
        /// Получает или задает дополнительную панель инструментов для панели
        /// </summary>
        public object AdditionalToolBar 
        { 
            get => _additionalToolBar;
            set => SetProperty(ref _additionalToolBar, value, () => AdditionalToolBar); 
        }

        /// <summary>
        /// Получает или задает значение, указывающее, активна ли панель
        /// </summary>
        public bool IsActive 
        { 
            get => _isActive; 
            set => SetProperty(ref _isActive, value, () => IsActive); 
        }

        /// <summary>
        /// Получает или задает выбранную группу для панели
        /// </summary>
        public int? SelectedGroup
        {
            get => _selectedGroup; 
            set
            {
                var oldValue = _selectedGroup;
                // GroupOnChanged fires only when the value actually changes, and it receives the
                // previous group.
                SetProperty(ref _selectedGroup, value, () => SelectedGroup, () => GroupOnChanged(oldValue, value));
            }
        }

        /// <summary>
        /// Получает или задает значение, указывающее, разрешено ли группировка
        /// </summary>
        public bool AllowGrouping
        {
            get => _allowGrouping; 
            set => SetProperty(ref _allowGrouping, value, () => AllowGrouping); 
        }

        /// <summary>
        /// Получает или устанавливает связанный с этой ViewModel объект PanelBaseViewModel, для которой используется параметр RelativePanel=“Center”.
        /// </summary>
        public IPanelViewModel CenterByPanel
        {
            get => _centerByPanel;
            set => _centerByPanel = value;
        }

        /// <summary>
        /// Получает или задает тип алгоритма проверки ShowPanel
        /// </summary>
        public SkipLoadTypes SkipLoadType
        {
            get => _skipLoadType; 
            set => SetProperty(ref _skipLoadType, value, () => SkipLoadType);
        }

        /// <summary>
        /// Получает или задает значение, указывающее, пропускать ли загрузку панели
        /// </summary>
        public bool SkipOnLoad 
        { 
            get => _skipOnLoad; 
            set => SetProperty(ref _skipOnLoad, value, () => SkipOnLoad); 
        }

        /// <summary>
        /// Получает или задает значение, указывающее, разрешены ли настройки
        /// </summary>
        public bool CanSettings 
        { 
            get => _canSettings; 
            // Every change re-evaluates the settings command, so buttons bound to it enable or
            // disable at once.
            set => SetValue(ref _canSettings, value, CanExecuteRaise, nameof(CanSettings));
        }

        /// <summary>
        /// Получает или задает описание блокировки настроек
        /// </summary>
        public string LockSettingsDescription 
        { 
            get => _lockSettingsDescription; 
            set => SetValue(ref _lockSettingsDescription, value, nameof(LockSettingsDescription)); 
        }

        /// <summary>
        /// Получает или задает подсказку горячей клавиши настроек
        /// </summary>
        public string SettingsHotKeyTip 
        { 
            get => _settingsHotKeyTip; 
            set => SetValue(ref _settingsHotKeyTip, value, nameof(SettingsHotKeyTip)); 
        }

        /// <summary>
        /// Получает или задает источник элементов для панели инструментов
        /// </summary>
        public IEnumerable<object> ToolBarItemsSource 
        { 
            get => _toolBarItemsSource; 
            set => SetValue(ref _toolBarItemsSource, value, nameof(ToolBarItemsSource)); 
        }

        /// <summary>
        /// Получает или задает источник элементов для дополнительной панели инструментов
        /// </summary>
        public IEnumerable<object> AdditionalToolBarItemsSource 
        { 
            get => _additionalToolBarItemsSource; 
            set => SetValue(ref _additionalToolBarItemsSource, value, nameof(AdditionalToolBarItemsSource)); 
        }

        /// <summary>
        /// Получает или задает значение, указывающее, можно ли выбрать группу
        /// </summary>
        public bool CanSelectGroup 
        { 
            get => _canSelectGroup; 
            set => SetValue(ref _canSelectGroup, value, nameof(CanSelectGroup)); 
        }

        /// <summary>
        /// Получает или задает описание блокировки выбора группы
        /// </summary>
        public string LockSelectGroupDescription 
        { 
            get => _lockSelectGroupDescription; 
            set => SetValue(ref _lockSelectGroupDescription, value, nameof(LockSelectGroupDescription)); 
        }

        /// <summary>
        /// Получает или задает границы восстановления окна
        /// </summary>
        public Rect? RestoreFloatBounds
        {
            get => _restoreFloatBounds;
            set => _restoreFloatBounds = value;
        }

        /// <summary>
        /// Получает актуальное значение Topmost
        /// </summary>
        public bool? ActualTopmost
        {
            get
            {
                var service = GetService<ICurrentLayoutPanelService>();
                bool? topmost = service?.GetTopmost();
                return topmost;
            }
        }

        /// <summary>
        /// Получает или задает последние параметры 
        /// </summary>
        public PanelSettings LastSettings
        {
            get => _lastSettings;
            set => _lastSettings = value;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Получает состояние активности текущей панели
        /// </summary>
        public bool GetIsActive()
        {
            var service = GetService<ICurrentLayoutPanelService>();
            bool isActive = service.GetIsActive();
            return isActive;
        }

        /// <summary>
        /// Устанавливает Topmost для панели
        /// </summary>
        /// <param name="value">Значение для установки.</param>
        /// <param name="direct">Указывает, будет ли установка значения прямой.</param>
        public void SetTopmost(bool value, bool direct = false)
        {
            if (direct)
            {
                // Direct mode sets the view immediately and does nothing if no service is
                // attached. The default mode posts a message for the view to handle.
                GetService<ICurrentLayoutPanelService>()?.SetTopmost(value);
                return;
            }
            // A new message instance is created each time, so setting the same value twice still
            // produces a change notification.
            TopmostMessage = new TopmostMessage(value);
        }

        /// <summary>
        /// Поднимает событие MouseEnter
        /// </summary>
        public void RaiseMouseEnter()
        {
            // The null-conditional call reads the field once, so a handler removed on another
            // thread during the call cannot cause a null dereference.
            _mouseEnter?.Invoke();
        }

        /// <summary>
        /// Восстанавливает выбранную группу
        /// </summary>
        public void RestoreSelectedGroup(int? groupIndex)
        {
            // Writes the field directly so that a restore does not call GroupOnChanged on the
            // content. Only the binding is refreshed.
            _selectedGroup = groupIndex;
            RaisePropertyChanged(nameof(SelectedGroup));
        }

        /// <summary>
        /// Закрывает текущую панель
        /// </summary>
        public virtual void Close()
        {
            // Close only notifies subscribers; it does not ask the content or show a dialog.
            // OnClosing does those steps before calling it.
            _closed?.Invoke(this);
        }

        /// <summary>
        /// Устанавливает имя панели в целевой панели
        /// </summary>
        /// <param name="targetName">Имя панели-цели.</param>
        public void SetTargetName(string targetName)
        {
            GetService<ICurrentLayoutPanelService>().SetParentName(targetName);
        }

        /// <summary>
        /// Получает настройки панели
        /// </summary>
        public virtual PanelSettings GetSettings()
        {
            // Settings are built from the parameter as prepared for saving, which can differ from
            // the parameter used at run time.
            var parameter = ParameterWrapper.GetParameter(ParameterTargets.Save);
            return CreateSettings(parameter);
        }

        /// <summary>
        /// Получает имя родительской панели
        /// </summary>
        public string GetParentName()
        {
            string parentName = GetService<ICurrentLayoutPanelService>().GetParentName();
            return parentName;
        }

        /// <summary>
        /// Устанавливает геттер для заголовка
        /// </summary>
        /// <param name="title">Геттер</param>
        public void SetTitleGetter(Func<IPanelViewModel, object> title)
        {
            _title = title;
        }

        /// <summary>
        /// Обновляет заголовок
        /// </summary>
        public void RefreshTitle()
        {
            RaisePropertyChanged(nameof(Title));
        }

        /// <summary>
        /// Запрашивает закрытие панели
        /// </summary>
        /// <param name="reason">Причина</param>
        public ClosingResponse RequestClosing(CloseReason reason)
        {
            if (DataContext is not IClosableViewModel closable)
                return new ClosingResponse();
            return closable.RequestClose(reason);
        }

        /// <summary>
        /// Обертка параметров панели
        /// </summary>
        public IParameterPanelWrapper ParameterWrapper 
        { 
            get => _parameterWrapper; 
            set => _parameterWrapper = value; 
        }

        /// <summary>
        /// Создает начальный параметр показа панели
        /// </summary>
        /// <param name="config">Конфигурация.</param>
        public DialogResult<object> CreateFirstParameter(IShowPanelConfig config)
        {
            var dialogResult = ParameterWrapper.CreateFirstParameter(config);
            return dialogResult;
        }

        /// <summary>
        /// Изменяет параметр
        /// </summary>
        /// <param name="source">Источник изменения параметра.</param>
        /// <param name="parameter">Параметр. Null - значение по умолчанию.</param>
        public void ChangeParameter(ParameterSource source, object parameter)
        {
            // Null means "use defaults", so the wrapper is never handed null from here.
            if (parameter == null)
                parameter = ParameterWrapper.CreateDefaultParameter();
            // LastSettings is captured from the new parameter before the wrapper applies it, so it
            // reflects the requested state even if applying it fails.
            LastSettings = CreateSettings(parameter);
            ParameterWrapper.ChangeParameter(source, parameter);
        }

        /// <summary>
        /// Фабрика моделей представлений настроек
        /// </summary>
        public ISettingsViewModelFactory SettingsViewModelFactory
        {
            get => _settingsFactory; 
            set => _settingsFactory = value;
        }

        /// <summary>
        /// Сохраняет Topmost
        /// </summary>
        public void SaveTopmost()
        {
            var service = GetService<ICurrentLayoutPanelService>();
            // With no view attached, the previously stored value is kept instead of being reset.
            if (service != null)
            {
                _topmost = service.GetTopmost();
            }
        }

        /// <summary>
        /// Восстанавливает Topmost
        /// </summary>
        public void RestoreTopmost()
        {
            // Restoring goes through the message path, not the direct service path, so it works
            // even before a view service is attached.
            TopmostMessage = new TopmostMessage(_topmost);
        }

        /// <summary>
        /// Возвращает сохраненный Topmost
        /// </summary>
        public bool GetStoredTopmost() => _topmost;

        /// <summary>
        /// Устанавливает сохраненный Topmost
        /// </summary>
        public void SetStoredTopmost(bool value) => _topmost = value;

        /// <summary>
        /// Активирует панель
        /// </summary>
        public void Activate()
        {
            var service = GetService<ICurrentLayoutPanelService>();
            if (service == null)
                return;
            service.Activate();
        }

        /// <summary>
        /// Активирует панель, если она плавает
        /// </summary>
        /// <param name="priority">Приоритет диспетчера</param>
        /// <returns>Задача асинхронной операции</returns>
        public Task ActivateIfFloatAsync(DispatcherPriority priority)
        {
            var service = GetService<ICurrentLayoutPanelService>();
            // Returns null, not a completed task, when no view is attached. Callers that await the
            // result must check for null first.
            if (service == null) 
                return null;
            return service.ActivateIfFloatAsync(priority);
        }

        /// <summary>
        /// Активирует панель, если она плавает
        /// </summary>
        public void ActivateIfFloat()
        {
            var service = GetService<ICurrentLayoutPanelService>();
            if (service == null) 
                return;
            service.ActivateIfFloat();
        }

        /// <summary>
        /// Вызывает событие закрытия с указанной причиной.
        /// </summary>
        /// <param name="reason">Причина.</param>
        public void RaiseClose(CloseReason reason)
        {
            if (DataContext is IClosableViewModel closable)
                closable.OnClose(reason);
        }

        /// <summary>
        /// Получает текущую позицию окна
        /// </summary>
        /// <returns>Текущая позиция.</returns>
        public PanelPosition GetPosition()
        {
            var service = GetService<ICurrentLayoutPanelService>();
            var position = service.GetPosition();
            return position;
        }

        /// <summary>
        /// Устанавливает видимость окна
        /// </summary>
        /// <param name="value">Новое значение видимости.</param>
        public void SetIsVisible(bool value)
        {
            // The property is set first, so listeners hear about the change before the view is
            // shown or hidden.
            IsVisible = value;

            var service = GetService<ICurrentLayoutPanelService>();
            if (value)
                service?.Show();
            else
                service?.Hide();
        }

        /// <summary>
        /// Инициализирует viewmodel
        /// </summary>
        public void Initialize()
        {
            if (DataContext is not ISupportInitialize initialize) 
                return;
            initialize.Initialize();
        }

        #endregion

        #region Internal

        /// <summary>
        /// Вызывается при изменении видимости
        /// </summary>
        /// <param name="value">Новое значение видимости.</param>
        protected virtual void IsVisibleOnChanged(bool value)
        {
            if (DataContext is IVisibleChangeListener listener) 
                listener.IsVisibleOnChanged(value);
        }

        /// <summary>
        /// Происходит при изменении идентификатора макета
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void LayoutIdOnChanged(string oldValue, string newValue)
        {
            // Null, empty and whitespace-only ids all count as "not in layout". For example, "  "
            // gives false and "main" gives true.
            InLayout = !newValue.IsNullOrWhiteSpace();
        }

        #endregion

        #region Private

        /// <summary>
        /// Получает идентификатор логгера
        /// </summary>
        private Guid? LoggerId()
        {
            if (DataContext is ILoggerSource source) 
                return source.LoggerId;
            return null;
        }

        /// <summary>
        /// Происходит при изменении группы
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void GroupOnChanged(int? oldValue, int? newValue)
        {
            if (DataContext is IGroupChangedListener changed) 
                changed.GroupOnChanged(oldValue, newValue);
        }

        /// <summary>
        /// Создает настройки панели с указанным параметром
        /// </summary>
        /// <param name="parameter">Параметр.</param>
        private PanelSettings CreateSettings(object parameter)
        {
            var panelSettings = new PanelSettings
            {
                TargetName = TargetName,
                IsActive = IsActive,
                Id = Id,
                Topmost = GetService<ICurrentLayoutPanelService>()?.GetTopmost() ?? default,
                LayoutId = LayoutId,
                IsVisible = IsVisible,
                Name = Name,
                Title = DataContext is IWithDisplayTitle withDisplayTitle ? withDisplayTitle.DisplayTitle : Title?.ToString(),
                PanelInfoKey = ViewModelKey,
                LoggerId = LoggerId(),
                SelectedGroup = SelectedGroup,
                Parameter = parameter,
                SkipOnLoad = SkipOnLoad,
                SkipLoadType = SkipLoadType,
            };
            return panelSettings;
        }

        /// <summary>
        /// Обновляет доступность команды настроек
        /// </summary>
        private void CanExecuteRaise()
        {
            if (SettingsCommand is IDelegateCommand command)
                command.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Переопределяет ToString
        /// </summary>
        public override string ToString() => $"{(DataContext is IWithDisplayTitle withDisplayTitle ? withDisplayTitle.DisplayTitle : Title)} :: Id={Id}";

        #endregion

        #region Command

        #region ClosingCommand

        /// <summary>
        /// Получает команду закрытия
        /// </summary>
        public ICommand ClosingCommand { get; }

        /// <summary>
        /// Вызывается при закрытии
        /// </summary>
        /// <param name="panel">Панель.</param>
        protected virtual void OnClosing(LayoutPanel panel)
        {
            // When this flag is set, the command does nothing at all: the content is not asked,
            // the close is not raised and no message is posted.
            if (DisableClosingBehavior)
                return;
            // Content that does not implement IClosableViewModel gets a default ClosingResponse,
            // so the panel closes without a prompt.
            var result = RequestClosing(CloseReason.ClosePanel);
            if (result.Cancel)
            {
                // Cancel does not block the close outright. The content's message is shown to the
                // user, and answering Yes still closes the panel.
                var dialog = GetService<IDialogService>().ShowMessageBox(
                    this, 
                    config => config
                        .Caption(Strings.ClosePanelTitle)
                        .Message(result.Message)
                        .Buttons(MessageBoxButton.YesNo)
                        .Icon(MessageBoxImage.Question));
                // A dismissed box (None) or No both keep the panel open. Only an explicit Yes lets
                // it continue.
                if (dialog.GetMessageBoxResult(MessageBoxResult.None) != MessageBoxResult.Yes)
                    return;
            }
            // Order matters: the content is told first (OnClose), then the closed message goes to
            // the view, then Closed subscribers are notified.
            RaiseClose(CloseReason.ClosePanel);
            ClosedPanelMessage = new ClosedPanelMessage(this);
            Close();
        }

        #endregion

        #region SettingsCommand

        /// <summary>
        /// Получает или задает команду настроек
        /// </summary>
        public ICommand SettingsCommand { get => _settingsCommand; set => SetProperty(ref _settingsCommand, value, () => SettingsCommand); }

        /// <summary>
        /// Может ли выполнить команду настроек
        /// </summary>
        /// <param name="p">Параметр.</param>
        private bool OnSettingsCanExecute(object p) => CanSettings;
        
        /// <summary>
        /// Создает viewmodel настроек
        /// </summary>
        private ISettingsViewModel OnSettingsCreateViewModel()
        {
            var settingsViewModel = SettingsViewModelFactory.CreateSettings(this);
            return settingsViewModel;
        }
        #endregion

        #endregion
        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup happens here, so the finalizer path (disposing is false) does
            // nothing.
            if (!disposing)
                return;
            // Only content that implements IDisposable is disposed; the panel releases no other
            // resources itself.
            if (DataContext is not IDisposable dataContextDisposable) 
                return;
            dataContextDisposable.Dispose();
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls harmless, so the content is disposed at most
            // once through this method.
            if (_isDisposed)
                return;
            _isDisposed = true;
            Dispose(true);
            // Since the class has no finalizer, SuppressFinalize only matters for subclasses that
            // add one.
            GC.SuppressFinalize(this);
        }
        #region Fields

        private bool _isDisposed;
        private ICommand _settingsCommand;

        #endregion
    }
}
