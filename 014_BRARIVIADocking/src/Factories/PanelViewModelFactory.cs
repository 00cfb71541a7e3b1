namespace BRARIVIA.Docking.Factories {
    using Autofac;
    using DevExpress.Mvvm.POCO;
    using DevExpress.Xpf.Layout.Core;
    using BRARIVIA.Docking.Behaviors;
    using BRARIVIA.Docking.Providers;
    using BRARIVIA.Docking.Settings;
    using BRARIVIA.Docking.ViewModels.Panels;
    using BRARIVIA.Docking.ViewModels.Panels.Settings;
    using BRARIVIA.Docking.ViewModels.Workspaces;
    using System;
    using System.Collections.Generic;
    using Utils.Common.Extensions;
    using Utils.Common.Logging;
    using Utils.Common.Serialization;
    using Utils.Common.Settings;

    /// <summary>
    /// A factory for creating panel view models.
    /// </summary>
    public class PanelViewModelFactory: IPanelViewModelFactory {

        private readonly AutofacContainerProvider containerProvider;

        private readonly IViewFactory viewFactory;

        private readonly SettingsGroup settings;

        private readonly ISerializer serializer;

        private readonly ICurrentDockLayoutManagerService dockLayoutManagerService;

        private int panelsCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelViewModelFactory"/> class.
        /// </summary>
        /// <param name="containerProvider">The container provider.</param>
        /// <param name="viewFactory">The view factory.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="serializer">The serializer.</param>
        /// <param name="dockLayoutManagerService">Dock layout manager service</param>
        /// <exception cref="System.ArgumentNullException">
        /// containerProvider
        /// or
        /// viewFactory
        /// or
        /// settings
        /// or
        /// serializer
        /// </exception>
        public PanelViewModelFactory(AutofacContainerProvider containerProvider, IViewFactory viewFactory, SettingsGroup settings, ISerializer serializer, ICurrentDockLayoutManagerService dockLayoutManagerService) {
            if (containerProvider == null) {
                throw new ArgumentNullException(nameof(containerProvider));
            }

            if (viewFactory == null) {
                throw new ArgumentNullException(nameof(viewFactory));
            }

            if (settings == null) {
                throw new ArgumentNullException(nameof(settings));
            }

            if (serializer == null) {
                throw new ArgumentNullException(nameof(serializer));
            }

            if (dockLayoutManagerService == null) {
                throw new ArgumentNullException(nameof(dockLayoutManagerService));
            }

            this.containerProvider = containerProvider;
            this.viewFactory = viewFactory;
            this.settings = settings;
            this.serializer = serializer;
            this.dockLayoutManagerService = dockLayoutManagerService;
        }

        /// <summary>
        /// Applies the shared configuration to a new panel. Steps that read DataContext, such as
        /// the logger source and the settings command, must come after the view model is resolved.
        /// </summary>
        void InitializePanel(IPanelViewModel panel, PanelConfig config, object parentViewModel) {
            var container = this.containerProvider.GetContainer();
            panel.AllowGrouping = config.AllowGrouping;
            panel.SetParentViewModel(parentViewModel);
            panel.FloatSize = config.FloatingSize;
            // The view model is resolved with the panel passed twice, once typed as
            // IPanelViewModel and once as the panel's concrete type, so a constructor asking for
            // either type receives this panel.
            panel.DataContext = container.Resolve(config.ViewModelType, new TypedParameter(typeof(IPanelViewModel), panel), new TypedParameter(panel.GetType(), panel));
            panel.AllowSettingsCommand = config.AllowSettingsCommand;
            ILoggerSource loggerSource = panel.DataContext as ILoggerSource;
            if (loggerSource != null) {
                if (!String.IsNullOrWhiteSpace(config.LoggerName)) {
                    loggerSource.LoggerName = config.LoggerName;
                }
                if (config.LoggerId != null) {
                    loggerSource.LoggerId = config.LoggerId.Value;
                }
            }
            // The getter is invoked with the resolved view model, so it must run after DataContext
            // is set; a result that is not an ICommand leaves SettingsCommand null.
            if (config.SettingsCommandGetter != null) {
                panel.SettingsCommand = config.SettingsCommandGetter?.DynamicInvoke(panel.DataContext) as System.Windows.Input.ICommand;
            }
            panel.CaptionTemplate = config.CaptionTemplate;
            panel.TargetName = ToTargetName(config.Region);
            // This makes every initialized panel visible; CreateSinglePanel applies the config's
            // DefaultVisible value afterwards.
            panel.SetIsVisible(true);
            // Every panel gets a fresh GUID id and a name built from it, for example "panel"
            // followed by the GUID text; CreateSinglePanel overwrites both afterwards with values
            // from the config key.
            panel.Id = Guid.NewGuid().ToString();
            panel.Name = "panel" + panel.Id;
            if (config.ParameterWrapperFactory != null) {
                panel.ParameterWrapper = config.ParameterWrapperFactory.Invoke(panel);
            } else {
                // Panels without a custom wrapper factory use the DevExpress parameter wrapper
                // backed by the injected serializer.
                panel.ParameterWrapper = new DXParameterPanelWrapper(panel, this.serializer);
            }
            // Without a configured title the panel gets "Untitled N", where N is this factory's
            // counter before incrementing, so the first untitled panel is "Untitled 0" and the
            // next "Untitled 1". The text is captured once and does not change later.
            if (config.Title == null) {
                var title = $"Untitled {panelsCount++}";
                panel.SetTitleGetter(c => title);
            } else {
                panel.SetTitleGetter(config.Title);
            }
            panel.SetTopmost(config.Topmost);
            panel.SettingsTitle = config.SettingsTitle;
            panel.SettingsViewModelFactory = new PanelSettingsViewModelFactory(this.settings, this.viewFactory, config);
            panel.ShowCaptionText = config.ShowCaptionText;
        }

        /// <summary>
        /// Initializes the view.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="panel">The panel.</param>
        public void InitializeView(PanelConfig config, IPanelViewModel panel) {
            if (config == null) {
                throw new ArgumentNullException(nameof(config));
            }
            if (panel == null) {
                throw new ArgumentNullException(nameof(panel));
            }
            // Toolbars are created for the panel's view model, so DataContext must already be set.
            // This method therefore runs only after InitializePanel.
            if (config.ToolBarType != null) {
                panel.ToolBar = viewFactory.CreateView(config.ToolBarType, panel.DataContext, panel);
            }
            if (config.AdditionalToolBarType != null) {
                panel.AdditionalToolBar = viewFactory.CreateView(config.AdditionalToolBarType, panel.DataContext, panel);
            }
            // A config without a view type gets only its toolbars and no content view.
            if (config.ViewType == null) {
                return;
            }
            // The content view is resolved with the panel and with the view model under its
            // concrete runtime type, so a view constructor can ask for either. DataContext must
            // not be null here.
            var content = this.containerProvider.GetContainer().Resolve(config.ViewType, new TypedParameter(typeof(IPanelViewModel), panel), new TypedParameter(panel.DataContext.GetType(), panel.DataContext));
            panel.ContentView = content;
            this.viewFactory.InitializeView(content, panel.DataContext, panel);
        }

        /// <summary>
        /// Creates the single panel.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">
        /// config
        /// or
        /// parentViewModel
        /// </exception>
        public IPanelViewModel CreateSinglePanel(PanelConfig config, object parentViewModel) {
            if (config == null) {
                throw new ArgumentNullException(nameof(config));
            }

            if (parentViewModel == null) {
                throw new ArgumentNullException(nameof(parentViewModel));
            }

            // The config key becomes both the id and the name, with dots replaced by underscores,
            // for example key "a.b" gives name "panela_b". A single panel therefore has a stable
            // identity across runs, unlike the GUID ids of ordinary panels. A null key fails when
            // Replace is called.
            var panel = new SinglePanelViewModel(config.Key);
            this.InitializePanel(panel, config, parentViewModel);
            panel.SetIsVisible(config.DefaultVisible);
            panel.Id = config.Key;
            panel.Name = "panel" + config.Key.Replace('.', '_');
            this.InitializeView(config, panel);
            return panel;
        }

        /// <summary>
        /// Creates the panel.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="initializeView">If need to initialize view (<paramref name="initializeView"/> = <see langword="true"/>) or valid layout for panel must be present</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">
        /// config
        /// or
        /// parentViewModel
        /// </exception>
        public IPanelViewModel CreatePanel(PanelConfig config, WorkspaceViewModel parentViewModel, bool initializeView = true) {
            if (config == null) {
                throw new ArgumentNullException(nameof(config));
            }

            if (parentViewModel == null) {
                throw new ArgumentNullException(nameof(parentViewModel));
            }

            // LayoutId is null when the workspace has no current layout.
            var panel = new PanelViewModel(config.Key, parentViewModel, this.dockLayoutManagerService)
            {
                LayoutId = parentViewModel.CurrentLayout?.Id,
                IsCloneVisible = config.IsCloneVisible,
                IsAttachDetachVisible = config.IsAttachDetachVisible
            };

            this.InitializePanel(panel, config, parentViewModel);
            // Passing false skips creating the toolbars and content view; the caller is then
            // expected to supply a valid layout for the panel.
            if (initializeView) {
                this.InitializeView(config, panel);
            }

            return panel;
        }

        /// <summary>
        /// To the name of the target.
        /// </summary>
        /// <param name="region">The region.</param>
        /// <returns></returns>
        public static string ToTargetName(MainWindowRegions region) {
            // Only MainFrame maps to a target name; every other region yields an empty string.
            switch (region) {
                case MainWindowRegions.MainFrame:
                    return "MainWindow";
                default:
                    return string.Empty;
            }
        }

    }

    /// <summary>
    /// A factory for creating views.
    /// </summary>
    public class ViewFactory: IViewFactory {

        readonly DevExpress.Mvvm.UI.IViewLocator viewLocator;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewFactory"/> class.
        /// </summary>
        /// <param name="viewLocator">The view locator.</param>
        /// <exception cref="System.ArgumentNullException">viewLocator</exception>
        public ViewFactory(DevExpress.Mvvm.UI.IViewLocator viewLocator) {
            if (viewLocator == null) {
                throw new ArgumentNullException(nameof(viewLocator));
            }

            this.viewLocator = viewLocator;
        }

        /// <summary>
        /// Initializes the view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="viewModel">The view model.</param>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="parameter">The parameter.</param>
        public void InitializeView(object view, object viewModel, object parentViewModel, object parameter = null) {
            // The view must be a FrameworkElement, otherwise the cast throws. Setting DataContext,
            // the parent and the parameter between BeginInit and EndInit lets the element finish
            // initialization with all of them present.
            var dxView = (System.Windows.FrameworkElement)view;
            dxView.BeginInit();
            dxView.DataContext = viewModel;
            viewModel.SetParentViewModel(parentViewModel);
            var supportParameter = viewModel as DevExpress.Mvvm.ISupportParameter;
            if (supportParameter != null) {
                supportParameter.Parameter = parameter;
            }

            dxView.EndInit();
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="viewModel">The view model.</param>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public object CreateView(Type viewType, object viewModel, object parentViewModel, object parameter = null) {
            // The view is looked up by the type name the locator reports, so a view type the
            // locator cannot name cannot be created.
            var viewName = viewLocator.GetViewTypeName(viewType);
            return DevExpress.Mvvm.UI.ViewHelper.CreateAndInitializeView(this.viewLocator, viewName, viewModel, parameter, parentViewModel, null, null);
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        /// <param name="viewModel">The view model.</param>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public object CreateView(string viewName, object viewModel, object parentViewModel, object parameter = null) {
            return DevExpress.Mvvm.UI.ViewHelper.CreateAndInitializeView(
                this.viewLocator,
                viewName,
                viewModel,
                parameter,
                parentViewModel,
                null,
                null);
        }


        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        /// <returns></returns>
        public object CreateView(string viewName) {
            // This overload creates the view with no view model, parent or parameter.
            return DevExpress.Mvvm.UI.ViewHelper.CreateView(
                this.viewLocator,
                viewName,
                null,
                null);
        }
    }

    /// <summary>
    /// A factory for workspace view models.
    /// </summary>
    public class WorkspaceViewModelFactory: IWorkspaceViewModelFactory {

        private readonly IPanelViewModelFactory panelViewModelFactory;

        private readonly IEnumerable<IExtendedWorkspaceParameterWrapper> extendedWorkspaceParameters;

        private readonly IDockingHostAppConfig appConfig;

        private readonly ICurrentDockLayoutManagerService dockLayoutManagerService;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceViewModelFactory"/> class.
        /// </summary>
        /// <param name="panelViewModelFactory">The panel view model factory.</param>
        /// <param name="extendedWorkspaceParameters">The extended workspace parameters.</param>
        /// <param name="appConfig">Configuration container</param>
        /// <param name="dockLayoutManagerService">Dock layout manager service</param>
        /// <exception cref="System.ArgumentNullException">
        /// panelViewModelFactory
        /// or
        /// extendedWorkspaceParameters
        /// or
        /// appConfig
        /// or
        /// dockLayoutManagerService
        /// </exception>
        public WorkspaceViewModelFactory(
            IPanelViewModelFactory panelViewModelFactory,
            IEnumerable<IExtendedWorkspaceParameterWrapper> extendedWorkspaceParameters,
            IDockingHostAppConfig appConfig,
            ICurrentDockLayoutManagerService dockLayoutManagerService
            ) {
            if (panelViewModelFactory == null) {
                throw new ArgumentNullException(nameof(panelViewModelFactory));
            }

            if (extendedWorkspaceParameters == null) {
                throw new ArgumentNullException(nameof(extendedWorkspaceParameters));
            }

            if (appConfig == null) {
                throw new ArgumentNullException(nameof(appConfig));
            }

            if (dockLayoutManagerService == null) {
                throw new ArgumentNullException(nameof(dockLayoutManagerService));
            }

            this.extendedWorkspaceParameters = extendedWorkspaceParameters;
            this.panelViewModelFactory = panelViewModelFactory;
            this.appConfig = appConfig;

            this.dockLayoutManagerService = dockLayoutManagerService;
        }

        /// <summary>
        /// Creates an empty workspace that shares this factory's panel factory, extended
        /// parameters, configuration and layout service.
        /// </summary>
        public WorkspaceViewModel CreateWorkspace() {
            return new WorkspaceViewModel(this.panelViewModelFactory, this.extendedWorkspaceParameters, this.appConfig, this.dockLayoutManagerService);
        }

        /// <summary>
        /// Rebuilds a workspace from saved settings using the same shared dependencies.
        /// </summary>
        public WorkspaceViewModel CreateWorkspace(WorkspaceSettings settings) {
            return new WorkspaceViewModel(settings, this.panelViewModelFactory, this.extendedWorkspaceParameters, this.appConfig, this.dockLayoutManagerService);
        }
    }
}
