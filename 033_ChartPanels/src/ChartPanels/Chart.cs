/*
 * Builds and wires the chart panel: a WPF user control whose markup supplies the render surface,
 * scroll bar and toolbar items, and whose full constructor links them to the chart view model and
 * its Core. Construction runs in a fixed order. It runs InitializeComponent, checks each
 * dependency, stores the dependencies, initializes the time frame selector and starts a background
 * redraw loop. It then attaches Core, trading and render-control events, subscribes to the feed
 * and registers for ErrorContext messages. Most properties forward to chartViewModel,
 * Core.Parameters or a markup element. CountOpenedWindows also shows or hides the linked-mode
 * selector and clears the linked mode when the count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Controls.Drawing;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Core.Server;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Charting;
using SyveFen;
using SyveFen.Chartingg;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Settings;
using IdGenerator = Utils.Common.IdGenerator;

namespace ChartPanels
{
    /// <summary>
    /// Основной класс графика
    /// </summary>
    [Guid("BD875147-F431-4AF0-9D5E-58BA2B5C4572")]
    internal sealed partial class Chart : UserControl, IChartView, IChart, ILoggerSource, INotifyPropertyChanged
    {
        /// <summary>
        /// Panel view model that supplies LayoutId, raises PropertyChanged for layout changes and
        /// receives both toolbar item sources from the constructor.
        /// </summary>
        private readonly IPanelViewModel panelViewModel;
        private readonly IndicatorSerializationBinder chartSettings;
        private readonly HistoryMarketDataSource inputHandler;
        private readonly IServerConnector serverConnector;
        /// <summary>
        /// Chart view model that is the source of Core, TimeFrameViewModel, DisplayTitle and
        /// TimeFrameLabel; the constructor sets its View back to this control.
        /// </summary>
        private readonly ChartPanelViewModel2 chartViewModel;
        private readonly IDataFeedSession dataSource;
        /// <summary>
        /// Messenger passed to the redrawer and used to deliver ErrorContext messages to
        /// ReportErrors.
        /// </summary>
        private readonly IMessenger messenger;
        private readonly IAlertsSettingsProvider commandBus;
        private readonly ISession session;
        private readonly IdGenerator idGenerator;
        private readonly SettingsGroup settingsGroup;
        private readonly IAccountInfoProvider accountInfoProvider;
        private readonly IChartStrategyManager renderingHost;
        /// <summary>
        /// Redrawer created once in the full constructor from renderControl, Core and messenger,
        /// just before the redraw loop is started.
        /// </summary>
        private TimeAndSalesRedrawer chartRenderer;
        private bool domChanged;
        /// <summary>
        /// Ask price is held as an int while its volume is a decimal; the bid pair below uses the
        /// same types.
        /// </summary>
        private int lastAskPrice;
        private decimal lastAskVolume;
        private int lastBidPrice;
        private decimal lastBidVolume;
        private bool hasTemplate;
        private Receiver currentReceiver;
        private Receiver historyReceiver;
        private EventHandlerHost indicatorSet;
        private ChartTemplate activeTemplate;
        /// <summary>
        /// Backing value for CountOpenedWindows; write it through the property so the linked-mode
        /// selector stays in step with it.
        /// </summary>
        private int openedWindows;
        private bool isClosed;
        private bool isMouseDown;
        private bool isLoadingLocked;
        private bool ignoreWheel;
        private Guid layoutGuid;
        private string currentLayout;
        private LoggingLevel logLevel;
        private ILoggerSource parentLogger;
        private bool captureActive;
        private RenderControlMouseEventArgs lastMouseArgs;
        private int lastClickIndex;
        private ChartColorSettings colorSettings;
        /// <summary>
        /// Multicast delegate holding every OnClosing subscriber; the event accessors combine into
        /// it and remove from it.
        /// </summary>
        private Action closingHandlers;
        private bool isOnTop;
        private string instrumentLabel;
        /// <summary>
        /// Backing store for the ChartTemplate property, kept apart from activeTemplate.
        /// </summary>
        private ChartTemplate chartTemplate;
        /// <summary>
        /// Backing store for the isDisposed property.
        /// </summary>
        private bool isDisposed2;
        private int pendingRefreshCount;
        private PropertyChangedEventHandler propertyChangedHandlers;
        /// <summary>
        /// Created in the full constructor as a SyncList, so it is null on an instance built only
        /// with the parameterless constructor.
        /// </summary>
        private readonly ICachedCollection<ILoggerSource> loggerSources;
        private Action updateAction;
        /// <summary>
        /// Assigned from the settingsPage argument after the time frame selector has been
        /// initialized.
        /// </summary>
        private PlatformSettings platformSettings;

        /// <summary>
        /// Named markup elements are assigned when InitializeComponent connects the markup, so they
        /// hold null until the parameterless constructor has run.
        /// </summary>
        internal SaveFileDialogService saveFileDialog;
        internal BarManager barManager;
        internal BarButtonItem toolbarButton01;
        internal BarButtonItem toolbarButton02;
        internal BarSplitButtonItem splitButton01;
        internal BarSubItem subMenu01;
        internal BarSplitButtonItem splitButton02;
        internal BarButtonItem toolbarButton03;
        internal BarButtonItem toolbarButton04;
        internal BarButtonItem toolbarButton05;
        internal BarButtonItem toolbarButton06;
        internal BarButtonItem toolbarButton07;
        internal BarButtonItem toolbarButton08;
        internal BarButtonItem toolbarButton09;
        internal BarButtonItem toolbarButton10;
        internal BarButtonItem toolbarButton11;
        internal BarButtonItem toolbarButton12;
        internal BarButtonItem toolbarButton13;
        internal BarButtonItem toolbarButton14;
        internal BarButtonItem toolbarButton15;
        internal BarButtonItem toolbarButton16;
        internal BarButtonItem toolbarButton17;
        internal BarButtonItem toolbarButton18;
        internal BarButtonItem toolbarButton19;
        internal BarButtonItem toolbarButton20;
        internal BarSubItem subMenu02;
        internal BarButtonItem toolbarButton21;
        internal BarButtonItem toolbarButton22;
        internal BarButtonItem toolbarButton23;
        internal BarButtonItem toolbarButton24;
        internal BarButtonItem toolbarButton25;
        internal BarButtonItem toolbarButton26;
        internal BarButtonItem toolbarButton27;
        internal BarButtonItem toolbarButton28;
        internal BarButtonItem toolbarButton29;
        internal BarButtonItem toolbarButton30;
        internal BarButtonItem toolbarButton31;
        internal BarButtonItem toolbarButton32;
        internal BarButtonItem toolbarButton33;
        internal BarButtonItem toolbarButton34;
        internal BarButtonItem toolbarButton35;
        internal BarButtonItem toolbarButton36;
        internal BarButtonItem toolbarButton37;
        internal BarButtonItem toolbarButton38;
        internal BarCheckItem checkItem01;
        internal BarCheckItem checkItem02;
        internal BarButtonItem toolbarButton39;
        internal BarEditItem editItem01;
        internal BarSubItem subMenu03;
        internal BarSubItem subMenu04;
        internal BarSplitButtonItem splitButton03;
        internal CheckBox checkBox01;
        internal System.Windows.Controls.Label label01;
        internal SpinEdit spinEdit01;
        internal CheckBox checkBox02;
        internal BarButtonItem toolbarButton40;
        internal BarButtonItem toolbarButton41;
        internal BarButtonItem toolbarButton42;
        internal BarButtonItem toolbarButton43;
        internal BarButtonItem toolbarButton44;
        internal BarButtonItem toolbarButton45;
        internal BarButtonItem toolbarButton46;
        internal BarButtonItem toolbarButton47;
        internal BarButtonItem toolbarButton48;
        internal BarButtonItem toolbarButton49;
        internal BarSplitButtonItem splitButton04;
        /// <summary>
        /// Initialized with the view model's TimeFrameViewModel and later given the current time
        /// frame and the available periods.
        /// </summary>
        internal TimeFrameSelector timeFrameSelector;
        internal VolumeSelectorButton chartToolbarHost;
        internal BarCheckItem checkItem03;
        internal BarButtonItem toolbarButton50;
        internal BarSubItem subMenu05;
        internal BarCheckItem checkItem04;
        internal BarCheckItem checkItem05;
        internal BarButtonItem toolbarButton51;
        internal BarSubItem subMenu06;
        internal Bar bar01;
        internal Bar bar02;
        internal ContentControl clusterSettingsHost;
        internal BarButtonItem toolbarButton52;
        internal BarButtonItem toolbarButton53;
        internal BarButtonItem toolbarButton54;
        internal BarButtonItem toolbarButton55;
        internal BarButtonItem toolbarButton56;
        internal BarButtonItem toolbarButton57;
        internal BarButtonItem toolbarButton58;
        internal BarButtonItem toolbarButton59;
        internal BarButtonItem toolbarButton60;
        internal BarButtonItem toolbarButton61;
        internal BarButtonItem toolbarButton62;
        internal BarButtonItem toolbarButton63;
        internal BarButtonItem toolbarButton64;
        internal BarButtonItem toolbarButton65;
        internal BarButtonItem toolbarButton66;
        internal BarButtonItem toolbarButton67;
        internal BarButtonItem toolbarButton68;
        internal BarButtonItem toolbarButton69;
        internal BarButtonItem toolbarButton70;
        internal BarButtonItem toolbarButton71;
        internal BarButtonItem toolbarButton72;
        internal PopupMenu chartContextMenu;
        internal BarButtonItem limitOrderButton;
        internal BarButtonItem stopOrderButton;
        internal CollapsiblePanel chartContextHost;
        /// <summary>
        /// Surface whose resize, enter, leave, capture and mouse events are all routed to this
        /// control's handlers in the full constructor.
        /// </summary>
        internal RenderControl renderControl;
        internal ScrollBar scrollBar;

        /// <summary>
        /// Set only through code outside the constructor shown here; it has no initializer, so it
        /// starts as false.
        /// </summary>
        private bool isPanelCollapsed;

        /// <summary>
        /// Объект счетчика FPS
        /// </summary>
        private readonly FpsWatcher fpsWatcher = new FpsWatcher();
        /// <summary>
        /// Field initializers like this one run before either constructor body, so these defaults
        /// are already in place when InitializeComponent runs.
        /// </summary>
        private string tooltipText = string.Empty;
        private bool isAutoScroll = true;
        private bool isChartVisible = true;
        private List<DrawingObject> drawingObjects = new List<DrawingObject>();
        /// <summary>
        /// Starts as true, like isAutoScroll and isChartVisible, instead of the bool default of
        /// false.
        /// </summary>
        private bool isRedrawPending = true;
        /// <summary>
        /// Starts as an empty array, so reading the selection before any assignment gives zero
        /// items and not null.
        /// </summary>
        private string[] selectedInstruments = Array.Empty<string>();

        /// <summary>
        /// Only loads the markup; the full constructor chains here so every named element exists
        /// before its body touches them.
        /// </summary>
        public Chart()
        {
            // Connects the markup and fills the internal element fields such as renderControl and
            // timeFrameSelector.
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор графика
        /// </summary>
        /// <param name="panelViewModel">Вью-модель панели</param>
        /// <param name="chartSettings">Настройки графика</param>
        /// <param name="inputHandler">Источник исторических данных</param>
        /// <param name="serverConnector">Соединение с сервером</param>
        /// <param name="chartViewModel">Вью-модель графика</param>
        /// <param name="dataSource">Сеанс источника данных</param>
        /// <param name="messenger">Диспетчер сообщений</param>
        /// <param name="commandBus">Провайдер настроек оповещений</param>
        /// <param name="session">Сведения о сеансе работы с платформой</param>
        /// <param name="idGenerator">Генератор идентификаторов графика</param>
        /// <param name="settingsGroup">Группа настроек</param>
        /// <param name="accountInfoProvider">Провайдер информации о состоянии счетов</param>
        /// <param name="renderingHost">Менеджер стратегий графика</param>
        /// <param name="settingsPage">Настройки платформы</param>
        public Chart(
            IPanelViewModel panelViewModel,
            IndicatorSerializationBinder chartSettings,
            HistoryMarketDataSource inputHandler,
            IServerConnector serverConnector,
            ChartPanelViewModel2 chartViewModel,
            IDataFeedSession dataSource,
            IMessenger messenger,
            IAlertsSettingsProvider commandBus,
            ISession session,
            IdGenerator idGenerator,
            SettingsGroup settingsGroup,
            IAccountInfoProvider accountInfoProvider,
            IChartStrategyManager renderingHost,
            PlatformSettings settingsPage) : this()
        {
            #region Проверка аргументов

            // Every reference argument except settingsPage is checked in parameter order before
            // any field is stored or event attached, so a failing check leaves no subscriptions
            // behind.
            if (panelViewModel == null)
            {
                throw new ArgumentNullException(nameof(panelViewModel));
            }
            if (chartSettings == null)
            {
                throw new ArgumentNullException(nameof(chartSettings));
            }
            if (inputHandler == null)
            {
                throw new ArgumentNullException(nameof(inputHandler));
            }
            if (serverConnector == null)
            {
                throw new ArgumentNullException(nameof(serverConnector));
            }
            if (chartViewModel == null)
            {
                throw new ArgumentNullException(nameof(chartViewModel));
            }
            if (dataSource == null)
            {
                throw new ArgumentNullException(nameof(dataSource));
            }
            if (messenger == null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }
            if (commandBus == null)
            {
                throw new ArgumentNullException(nameof(commandBus));
            }
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            if (idGenerator == null)
            {
                throw new ArgumentNullException(nameof(idGenerator));
            }
            if (settingsGroup == null)
            {
                throw new ArgumentNullException(nameof(settingsGroup));
            }
            if (accountInfoProvider == null)
            {
                throw new ArgumentNullException(nameof(accountInfoProvider));
            }
            if (renderingHost == null)
            {
                throw new ArgumentNullException(nameof(renderingHost));
            }
            #endregion

            // The dependencies must be stored before the next steps, because Core and the time
            // frame selector both read through chartViewModel.
            this.panelViewModel = panelViewModel;
            this.chartSettings = chartSettings;
            this.inputHandler = inputHandler;
            this.serverConnector = serverConnector;
            this.chartViewModel = chartViewModel;
            this.dataSource = dataSource;
            this.messenger = messenger;
            this.commandBus = commandBus;
            this.session = session;
            this.idGenerator = idGenerator;
            this.settingsGroup = settingsGroup;
            this.accountInfoProvider = accountInfoProvider;
            this.renderingHost = renderingHost;
            loggerSources = new SyncList<ILoggerSource>();
            // This depends on chartViewModel being assigned just above, and it runs before the
            // selector receives its parameters later in the constructor.
            GetTimeFrameSelector().Init(this.chartViewModel.TimeFrameViewModel);
            this.platformSettings = settingsPage;
            // The null-conditional passes null for the settings when Core.Parameters is null;
            // later lines dereference Parameters directly.
            this.ApplyFrameRateLimits(this.chartViewModel.Core.Parameters?.Settings);
            // The redrawer takes the render control from the markup and the Core reached through
            // chartViewModel, so both must already be set.
            this.chartRenderer = new TimeAndSalesRedrawer(this.renderControl, this.Core, this.messenger);
            // Task.Run schedules the loop on a thread-pool thread, so it runs concurrently with
            // the rest of this constructor and may start before the handlers below are attached.
            Task.Run(new Action(this.RunRedrawLoop));
            this.LoggerName = "Chart";
            // Core notifications are routed to view handlers: chart changes, last visible bar,
            // cursor shape, middle-button clicks and panel indicator clicks.
            this.Core.AddChartChangedHandler(this.HandleChartChanged);
            this.Core.subscriptions.AddLastVisibleBarChangedHandler(this.UpdateValueScroll);
            this.Core.subscriptions.AddCursorChangedHandler(this.SetCursorShape);
            this.Core.subscriptions.AddMiddleButtonClickedHandler(this.ShowContextMenu);
            this.Core.subscriptions.AddPanelIndicatorClickedHandler(this.ExecuteIndicatorCommand);
            // Bar count changes from the engine update the scroll bar maximum through
            // UpdateMaxScroll.
            this.Core.Engine.BarCountChanged += this.UpdateMaxScroll;

            // On a chart type change, a BarsTypeSetter captures this control and the new type, and
            // its ApplyBarsType is handed to RunOnGui instead of running inline.
            this.Core.Parameters.OnChangeChartType += type =>
            {
                var setter = new BarsTypeSetter
                {
                    Chart = this,
                    SelectedBarsType = type
                };
                this.RunOnGui(setter.ApplyBarsType);
            };

            // Security selection queues a refresh. Position state changes build a
            // PositionPnlUpdater per notification, and its UpdatePnl is passed to RunOnGui.
            this.Core.tradingContext.SecuritySelected += this.QueueSecurityRefresh;
            this.Core.tradingContext.AddPositionStateListener(position =>
            {
                var updater = new PositionPnlUpdater
                {
                    owner = this,
                    position = position
                };
                this.RunOnGui(updater.UpdatePnl);
            });
            // Toggling fast order entry schedules a state update.
            this.Core.subscriptions.AddFastOrderEntryToggledHandler(this.ScheduleStateUpdate);

            // Render-control events are mapped by handler, not by name: MouseDown goes to
            // HandlePreviewMouseDown, MouseUp to HandlePreviewMouseUp and MouseClick to
            // HandleMouseUp.
            this.renderControl.RenderControlResize += this.RefreshChart;
            this.renderControl.RenderControlMouseLeave += this.HandleMouseLeave;
            this.renderControl.RenderControlMouseEnter += this.HandleActivated;
            this.renderControl.RenderControlMouseDown += this.HandlePreviewMouseDown;
            // Capture changes are acted on only when the args report WinForms; otherwise the
            // handler returns without side effects.
            this.renderControl.RenderControlMouseCaptureChanged += (sender, e) =>
            {
                var notifier = new MouseCaptureNotifier
                {
                    Chart = this,
                    CaptureArgs = e,
                    Sender = sender
                };
                if (!notifier.CaptureArgs.WinForms)
                {
                    return;
                }

                // BeginInvoke queues the capture-lost notification on this control's dispatcher
                // and returns at once, so it runs after the current event finishes.
                Dispatcher.BeginInvoke(new Action(notifier.NotifyMouseCaptureLost));
            };
            this.renderControl.RenderControlMouseUp += this.HandlePreviewMouseUp;
            this.renderControl.RenderControlMouseMove += this.HandleMouseMove;
            this.renderControl.RenderControlMouseClick += this.HandleMouseUp;
            this.renderControl.RenderControlMouseDoubleClick += this.HandleMouseDoubleClick;
            this.renderControl.RenderControlMouseWheel += this.HandleMouseWheel;

            // The engine is unlocked before the feed subscription, so the data the subscription
            // delivers is not held back by the lock.
            this.Core.Engine.IsLocked = false;
            // The subscription is made only after the render control and Core handlers are
            // attached.
            this.SubscribeToFeed();
            // Writes the panel's LayoutId into Core.Parameters.Layout through the LayoutName
            // setter.
            this.LayoutName = this.panelViewModel.LayoutId;
            // Later layout id changes on the panel view model are routed to HandleLayoutIdChanged.
            this.panelViewModel.PropertyChanged += this.HandleLayoutIdChanged;
            this.panelViewModel.PropertyChanged += this.HandleLayoutIdChanged;
            // Gives the selector the current time frame from Core.Parameters together with the
            // periods it may offer.
            GetTimeFrameSelector().SetParameters(this.Core.Parameters.TimeFrame, GetAvailablePeriods());
            // Turns on WPF and Windows Forms interop, which is what lets the WinForms-flagged
            // capture events above be handled.
            WindowsFormsHost.EnableWindowsFormsInterop();
            this.Loaded += this.HandleLoaded;
            // Back reference that lets the chart view model reach this control through the view
            // interface.
            chartViewModel.View = this;
            // The panel's toolbars are filled from this control's enumerated controls and layout
            // items.
            this.panelViewModel.ToolBarItemsSource = EnumerateControls();
            this.panelViewModel.AdditionalToolBarItemsSource = EnumerateLayoutItems();
            // Every property change on Core.Parameters is handled by HandleParametersChanged.
            this.Core.Parameters.PropertyChanged += this.HandleParametersChanged;
            // This control becomes a recipient of ErrorContext messages on the messenger, each one
            // handled by ReportErrors.
            messenger.Register<ErrorContext>(this, this.ReportErrors);
        }

        /// <summary>
        /// Событие закрытия графика
        /// </summary>
        public event Action OnClosing
        {
            // Subscribers are stored only in closingHandlers; adding the same handler twice makes
            // it run twice, and removing it removes one occurrence.
            add => this.closingHandlers += value;
            remove => this.closingHandlers -= value;
        }

        /// <summary>
        /// Markup element that acts as the linked-mode selector; LinkedModeSelectorVisibility reads
        /// and writes its IsVisible.
        /// </summary>
        private BarSubItem GetLinkedModeSelector() => this.subMenu04;

        private TimeFrameSelector GetTimeFrameSelector() => this.timeFrameSelector;

        private BarSplitButtonItem GetTimeFrameSplitButton() => this.splitButton04;

        private SpinEdit GetSpinEdit() => this.spinEdit01;

        /// <summary>
        /// Ядро Графика
        /// </summary>
        public ChartViewModel Core
        {
            // Forwards to chartViewModel.Core with no local copy, so it works only after the full
            // constructor has stored chartViewModel.
            get => chartViewModel.Core;
            set => chartViewModel.Core = value;
        }

        /// <summary>
        /// Видна ли кнопка связки
        /// </summary>
        public bool LinkedModeSelectorVisibility
        {
            // Reads and writes IsVisible on subMenu04 directly; CountOpenedWindows drives it.
            get => GetLinkedModeSelector().IsVisible;
            set => GetLinkedModeSelector().IsVisible = value;
        }

        /// <summary>
        /// Окно на вершине
        /// </summary>
        public bool OnTop
        {
            // Plain flag with no side effect on the window when it is set.
            get => this.isOnTop;
            set => this.isOnTop = value;
        }

        /// <summary>
        /// Заголовок
        /// </summary>
        public string Caption
        {
            // Title lives on the chart view model; this property keeps no copy of it.
            get => chartViewModel.DisplayTitle;
            set => chartViewModel.DisplayTitle = value;
        }

        /// <summary>
        /// Метка инструмента
        /// </summary>
        public string InstrumentLabel
        {
            // Stored only in this control, unlike Caption and TimeFrameLabel.
            get => this.instrumentLabel;
            set => this.instrumentLabel = value;
        }

        /// <summary>
        /// Метка инструмента
        /// </summary>
        public void SetInstrumentToolTip(string value)
        {
        }

        /// <summary>
        /// Обозначение таймфрейма
        /// </summary>
        public string TimeFrameLabel
        {
            // Passes straight through to the chart view model's TimeFrameLabel.
            get => chartViewModel.TimeFrameLabel;
            set => chartViewModel.TimeFrameLabel = value;
        }

        /// <summary>
        /// Шаблон графика
        /// </summary>
        public ChartTemplate ChartTemplate
        {
            // Plain backing field; setting it does not apply the template.
            get => this.chartTemplate;
            set => this.chartTemplate = value;
        }

        /// <summary>
        /// Количество открытых окон
        /// </summary>
        public int CountOpenedWindows
        {
            // Reading returns the stored count with no recalculation.
            get => openedWindows;
            set
            {
                // The field is stored first and then the selector is updated. With 0 the selector
                // hides and LinkedWindowsMode is reset to None when Core exists; with 3, or any
                // nonzero value including a negative one, the selector shows and the mode is left
                // unchanged.
                this.openedWindows = value;
                if (this.openedWindows == 0)
                {
                    this.LinkedModeSelectorVisibility = false;
                    // Core is checked because a parameterless instance has no view model behind
                    // it.
                    if (this.Core != null)
                    {
                        this.Core.Parameters.LinkedWindowsMode = LinkedWindowsMode.None;
                    }
                }
                else
                {
                    this.LinkedModeSelectorVisibility = true;
                }
            }
        }

        /// <summary>
        /// Имя макета
        /// </summary>
        public string LayoutName
        {
            // Layout lives only in Core.Parameters, so reads and writes go through Core and need
            // the full constructor.
            get => this.Core.Parameters.Layout;
            set => this.Core.Parameters.Layout = value;
        }

        public bool isDisposed
        {
            // Property over isDisposed2; setting it changes only the flag.
            get => this.isDisposed2;
            set => this.isDisposed2 = value;
        }
    }
}
