/*
 * Builds the registration of one docking panel by recording its layout, titles, settings tabs,
 * parameter handling and logging into a shared PanelConfig, while registering the panel's view
 * types with an Autofac ContainerBuilder. Every public method mutates the config and returns this
 * instance cast to TBuilderAction, so calls can be chained. The as-cast yields null if the
 * concrete instance is not a TBuilderAction, which breaks chaining at the next call. Most
 * delegates stored here are not run during registration; they are kept on the config and receive
 * the panel's view model later.
 */
#region using

using Autofac;
using BRARIVIA.Docking.Converters;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.Views;
using BRARIVIA.Docking.Views.Settings;
using BRARIVIA.Localization;
using System;
using System.Windows;
using System.Windows.Input;
using Utils.Common;
using Container = Autofac.IContainer;

#endregion

namespace BRARIVIA.Docking.Builders
{
    abstract class PanelRegistratorBase<TPanelViewModel, TBuilderAction> : IPanelRegistrator<TPanelViewModel, TBuilderAction>
        where TBuilderAction : class
    {
        /// <summary>
        /// Receives registrations for the content, toolbar and settings views declared through this
        /// builder.
        /// </summary>
        readonly ContainerBuilder _containerBuilder;
        /// <summary>
        /// Single config object mutated by every builder call; the parameter wrapper factories also
        /// capture it.
        /// </summary>
        readonly PanelConfig _panelConfig;

        protected PanelRegistratorBase(ContainerBuilder containerBuilder, PanelConfig panelConfig)
        {
            if (containerBuilder == null) throw new ArgumentNullException(nameof(containerBuilder));
            if (panelConfig == null) throw new ArgumentNullException(nameof(panelConfig));

            _containerBuilder = containerBuilder;
            _panelConfig = panelConfig;
            // Default settings dialog size of 500 by 600, applied at construction so that a later
            // SettingsDialogSize call overrides it.
            _panelConfig.SettingsDialogSize = new Size(500, 600);
        }

        /// <summary>
        /// Passed to RegisterView for content and toolbar views; derived classes may override it to
        /// change how those views are registered.
        /// </summary>
        protected virtual bool IsFirstCreation() => false;

        string GetTemplatesTitle() => Strings.TemplatesTitle;

        public virtual TBuilderAction ContentView<TView>()
            where TView : DependencyObject
        {
            _panelConfig.ViewType = typeof(TView);
            _containerBuilder.RegisterView<TView>(IsFirstCreation());

            // Chaining depends on this cast; it gives null when the runtime type does not
            // implement TBuilderAction.
            return this as TBuilderAction;
        }

        public TBuilderAction ToolBar<TToolBar>()
            where TToolBar : DependencyObject
        {
            _panelConfig.ToolBarType = typeof(TToolBar);
            _containerBuilder.RegisterView<TToolBar>(IsFirstCreation());

            return this as TBuilderAction;
        }

        public TBuilderAction AdditionalToolBar<TToolBar>()
            where TToolBar : DependencyObject
        {
            _panelConfig.AdditionalToolBarType = typeof(TToolBar);
            _containerBuilder.RegisterView<TToolBar>(IsFirstCreation());

            return this as TBuilderAction;
        }

        public TBuilderAction ShowIn(MainWindowRegions target)
        {
            _panelConfig.Region = target;

            return this as TBuilderAction;
        }

        /// <summary>
        /// Wraps the fixed string in a getter that ignores the view model, so both overloads store
        /// the same kind of value.
        /// </summary>
        public TBuilderAction Title(string title) => Title(p => title);

        public TBuilderAction Title(Func<IPanelViewModel, object> titleGetter)
        {
            _panelConfig.Title = titleGetter;

            return this as TBuilderAction;
        }

        /// <summary>
        /// Supplying a command getter also switches AllowSettingsCommand on.
        /// </summary>
        public TBuilderAction SettingsCommand(Func<TPanelViewModel, ICommand> commandGetter)
        {
            _panelConfig.AllowSettingsCommand = true;
            _panelConfig.SettingsCommandGetter = commandGetter;

            return this as TBuilderAction;
        }

        public TBuilderAction SettingsTitle(Func<string> title)
        {
            _panelConfig.SettingsTitle = title;

            return this as TBuilderAction;
        }

        public TBuilderAction AddSettingsView<TView>(Func<TPanelViewModel, PanelConfig, object> dataContextGetter, Func<string> title, Func<TPanelViewModel, bool> allowDelegate = null)
            where TView : DependencyObject
        {
            // Each call adds another tab; the data context lambda casts the view model to
            // TPanelViewModel only when the tab is built, so a mismatched view model fails at that
            // point and not here.
            _panelConfig.SettingsTabs.Add(new SettingsTabConfig
            {
                DataContextGetter = (p, c) => dataContextGetter((TPanelViewModel)p, c),
                Title = title,
                ContentViewKey = typeof(TView).GetViewKey(),
                AllowDelegate = allowDelegate
            });
            // Unlike ContentView and the toolbars, settings views are registered without the
            // IsFirstCreation flag.
            _containerBuilder.RegisterView<TView>();

            _panelConfig.AllowSettingsCommand = true;

            return this as TBuilderAction;
        }

        /// <summary>
        /// Uses the panel's view model itself as the tab's data context and ignores the config
        /// argument.
        /// </summary>
        public TBuilderAction AddSettingsView<TView>(Func<string> title, Func<TPanelViewModel, bool> allowDelegate = null)
            where TView : DependencyObject => AddSettingsView<TView>((p, c) => p, title, allowDelegate);

        public TBuilderAction AddPropertyGridSettingsView(Func<string> title, Func<TPanelViewModel, bool> allowDelegate = null) => AddPropertyGridSettingsView(p => p, title, allowDelegate);

        /// <summary>
        /// Uses the shared PropertyGridPanelView key; no view is registered here, and the config
        /// argument passed to the data context getter is ignored.
        /// </summary>
        public TBuilderAction AddPropertyGridSettingsView(Func<TPanelViewModel, object> dataContextGetter, Func<string> title, Func<TPanelViewModel, bool> allowDelegate = null)
        {
            _panelConfig.SettingsTabs.Add(new SettingsTabConfig
            {
                DataContextGetter = (vm, c) => dataContextGetter((TPanelViewModel)vm),
                Title = title,
                ContentViewKey = typeof(PropertyGridPanelView).GetViewKey(),
                AllowDelegate = allowDelegate
            });

            _panelConfig.AllowSettingsCommand = true;

            return this as TBuilderAction;
        }

        /// <summary>
        /// Same as the previous overload, but also stores a PropertyPath on the tab.
        /// </summary>
        public TBuilderAction AddPropertyGridSettingsView(Func<TPanelViewModel, object> dataContextGetter, string propertyPath, Func<string> title, Func<TPanelViewModel, bool> allowDelegate = null)
        {
            _panelConfig.SettingsTabs.Add(new SettingsTabConfig
            {
                DataContextGetter = (vm, c) => dataContextGetter((TPanelViewModel)vm),
                PropertyPath = propertyPath,
                Title = title,
                ContentViewKey = typeof(PropertyGridPanelView).GetViewKey(),
                AllowDelegate = allowDelegate
            });

            _panelConfig.AllowSettingsCommand = true;

            return this as TBuilderAction;
        }

        /// <summary>
        /// Plain assignment, so a later UseParameter call replaces any earlier parameter wrapper
        /// factory.
        /// </summary>
        public TBuilderAction UseParameter<TParameter>(Func<TParameter> parameterFactory, Func<IShowPanelConfig, TParameter, bool> editFirstParameter = null)
            where TParameter : class
        {
            _panelConfig.ParameterWrapperFactory = vm => new ParameterizedViewModelParameterPanelWrapper<TParameter>(vm, _panelConfig)
            {
                EditFirstParameter = editFirstParameter
            }.SetDefaultParameterFactory(parameterFactory);

            return this as TBuilderAction;
        }

        /// <summary>
        /// The default parameter factory deserializes templateData each time it runs; if the
        /// deserialized Value is not a TParameter, a new TParameter is returned instead.
        /// </summary>
        public TBuilderAction UseParameter<TParameter>(byte[] templateData, Func<IShowPanelConfig, TParameter, bool> editFirstParameter = null)
            where TParameter : class, new()
        {
            _panelConfig.ParameterWrapperFactory = vm => new ParameterizedViewModelParameterPanelWrapper<TParameter>(vm, _panelConfig)
            {
                EditFirstParameter = editFirstParameter
            }.SetDefaultParameterFactory(() =>
                this.Resolve<Utils.Common.Serialization.ISerializer>().Deserialize<ParameterTemplateSettings>(templateData).Value as TParameter ??
                new TParameter());

            return this as TBuilderAction;
        }

        /// <summary>
        /// Defaults the parameter to a fresh instance created through the parameterless
        /// constructor.
        /// </summary>
        public TBuilderAction UseParameter<TParameter>(Func<IShowPanelConfig, TParameter, bool> editFirstParameter = null)
            where TParameter : class, new() => UseParameter(() => new TParameter(), editFirstParameter);

        /// <summary>
        /// Turns on both template support and the settings command; when templatesTitle is null,
        /// the GetTemplatesTitle method group is stored, so Strings.TemplatesTitle is read each
        /// time the title is requested.
        /// </summary>
        public TBuilderAction UseParameterTemplates(string parameterTemplateStoreName, string templateExtension, Func<string> templatesTitle = null)
        {
            _panelConfig.AllowSettingsCommand = true;
            _panelConfig.UseParameterTemplates = true;
            _panelConfig.TemplateExtension = templateExtension;
            _panelConfig.TemplatesTitle = templatesTitle ?? GetTemplatesTitle;
            _panelConfig.ParameterTemplateStoreName = parameterTemplateStoreName;

            return this as TBuilderAction;
        }

        /// <summary>
        /// Enables importing old templates and records the converter type; the converter is not
        /// registered in the container here.
        /// </summary>
        public TBuilderAction ImportOldTemplate<TConverter>(string oldTemplateExtension)
            where TConverter : IOldTemplateConverter
        {
            _panelConfig.AllowImportOldTemplate = true;
            _panelConfig.OldTemplateConverterType = typeof(TConverter);
            _panelConfig.OldTemplateExtension = oldTemplateExtension;

            return this as TBuilderAction;
        }

        /// <summary>
        /// Unlike UseParameterTemplates, this sets neither UseParameterTemplates nor
        /// AllowSettingsCommand; old-template import is enabled only for a non-blank extension, so
        /// null or whitespace gives false, and no converter type is set.
        /// </summary>
        public TBuilderAction UseCustomParameterTemplates(string parameterTemplateStoreName, string templateExtension, string oldTemplateExtension = null)
        {
            _panelConfig.ParameterTemplateStoreName = parameterTemplateStoreName;
            _panelConfig.TemplateExtension = templateExtension;
            _panelConfig.AllowImportOldTemplate = !oldTemplateExtension.IsNullOrWhiteSpace();
            _panelConfig.OldTemplateExtension = oldTemplateExtension;

            return this as TBuilderAction;
        }

        public TBuilderAction FloatingSize(Size size)
        {
            _panelConfig.FloatingSize = size;

            return this as TBuilderAction;
        }

        public TBuilderAction SettingsDialogSize(Size size)
        {
            _panelConfig.SettingsDialogSize = size;

            return this as TBuilderAction;
        }

        public TBuilderAction HideCaptionText()
        {
            _panelConfig.ShowCaptionText = false;

            return this as TBuilderAction;
        }

        public TBuilderAction Topmost()
        {
            _panelConfig.Topmost = true;

            return this as TBuilderAction;
        }

        public TBuilderAction SetLoggerName(string loggerName, Guid loggerId)
        {
            _panelConfig.LoggerName = loggerName;
            _panelConfig.LoggerId = loggerId;

            return this as TBuilderAction;
        }

        /// <summary>
        /// The GUID of TPanelViewModel becomes the LoggerId only when forConcreteProvider is true;
        /// otherwise any earlier LoggerId is left as it was.
        /// </summary>
        public TBuilderAction SetLoggerName(string loggerName, bool forConcreteProvider)
        {
            _panelConfig.LoggerName = loggerName;

            if (forConcreteProvider)
                _panelConfig.LoggerId = typeof(TPanelViewModel).GUID;

            return this as TBuilderAction;
        }

        /// <summary>
        /// Only one callback is kept; a second call replaces the first.
        /// </summary>
        public TBuilderAction OnCreated(Action<IPanelViewModel> onCreated)
        {
            _panelConfig.OnCreated = onCreated;

            return this as TBuilderAction;
        }

        public TBuilderAction AllowGrouping()
        {
            _panelConfig.AllowGrouping = true;

            return this as TBuilderAction;
        }

        /// <summary>
        /// Only a data template is built from TView; unlike the other view methods, nothing is
        /// registered in the container and TView has no constraint.
        /// </summary>
        public TBuilderAction CaptionView<TView>()
        {
            _panelConfig.CaptionTemplate = typeof(TView).ToDataTemplate();

            return this as TBuilderAction;
        }
    }
}
