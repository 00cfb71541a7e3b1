/*
 * Fluent registration of a panel type by its view model. Chained calls set the content, toolbar
 * and caption views, the main-window region, titles, settings pages, parameters and templates,
 * float and dialog sizes, logger naming and a creation callback. The base
 * IPanelRegistrator<TViewModel, TRegistrator> returns TRegistrator from every call, and each
 * derived interface passes itself as TRegistrator. As a result, a chain of shared calls keeps the
 * derived type and can still end in that type's own members.
 */
using BRARIVIA.Attributes;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Converters;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Service;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Docking.Views;
using BRARIVIA.Localization;
using DevExpress.Mvvm;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.VisualElements;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using System.Windows;
using BRARIVIA.Core;
using System.Windows.Input;

namespace BRARIVIA.Docking.Providers
{
	/// <summary>
	/// Passes itself as TRegistrator, so after any shared call the chain can still reach
	/// UseInAttachMenu, SetCloneVisible and SetAttachDetachVisible.
	/// </summary>
	public interface IPanelRegistrator<TViewModel> : IPanelRegistrator<TViewModel, IPanelRegistrator<TViewModel>>
	{
		IPanelRegistrator<TViewModel> UseInAttachMenu(Func<string> title);
		IPanelRegistrator<TViewModel> SetCloneVisible(bool visible);
		IPanelRegistrator<TViewModel> SetAttachDetachVisible(bool visible);
	}

	/// <summary>
	/// TRegistrator is covariant (out); this is allowed because it appears only as a return type.
	/// </summary>
	public interface IPanelRegistrator<TViewModel, out TRegistrator>
	{
		TRegistrator ContentView<TView>()
			where TView : DependencyObject;

		TRegistrator ToolBar<TToolBar>()
			where TToolBar : DependencyObject;

		TRegistrator AdditionalToolBar<TToolBar>()
			where TToolBar : DependencyObject;

		TRegistrator ShowIn(MainWindowRegions region);

		TRegistrator Title(string title);
		/// <summary>
		/// Takes a callback that computes the title from the panel's IPanelViewModel, instead of a
		/// fixed string.
		/// </summary>
		TRegistrator Title(Func<IPanelViewModel, object> title);

		TRegistrator SettingsCommand(Func<TViewModel, ICommand> command);

		TRegistrator SettingsTitle(Func<string> title);

		/// <summary>
		/// Both settings-view overloads take an optional allow callback over the view model,
		/// defaulting to null. This overload also builds the data context from the view model and
		/// its PanelConfig.
		/// </summary>
		TRegistrator AddSettingsView<TView>(Func<TViewModel, PanelConfig, object> dataContext, Func<string> title, Func<TViewModel, bool> allow = null)
			where TView : DependencyObject;

		TRegistrator AddSettingsView<TView>(Func<string> title, Func<TViewModel, bool> allow = null)
			where TView : DependencyObject;

		TRegistrator AddPropertyGridSettingsView(Func<string> title, Func<TViewModel, bool> allow = null);

		TRegistrator AddPropertyGridSettingsView(Func<TViewModel, object> dataContext, Func<string> title, Func<TViewModel, bool> allow = null);

		TRegistrator AddPropertyGridSettingsView(Func<TViewModel, object> source, string propertyPath, Func<string> title, Func<TViewModel, bool> allow = null);

		/// <summary>
		/// Supplies the default parameter from a factory. The byte and parameterless forms below
		/// instead need TParameter to have a public parameterless constructor. In all three,
		/// editDefaultParameter is optional.
		/// </summary>
		TRegistrator UseParameter<TParameter>(Func<TParameter> defaultParameterFactory, Func<IShowPanelConfig, TParameter, bool> editDefaultParameter = null) where TParameter : class;

		TRegistrator UseParameter<TParameter>(byte[] defaultParameterData, Func<IShowPanelConfig, TParameter, bool> editDefaultParameter = null) where TParameter : class, new();
		TRegistrator UseParameter<TParameter>(Func<IShowPanelConfig, TParameter, bool> editDefaultParameter = null) where TParameter : class, new();

		TRegistrator UseParameterTemplates(string name, string extension, Func<string> title = null);

		TRegistrator ImportOldTemplate<TConverter>(string templateExtension)
			where TConverter : IOldTemplateConverter;

		TRegistrator UseCustomParameterTemplates(string name, string extension, string oldExtension = null);

		TRegistrator FloatingSize(Size size);

		TRegistrator SettingsDialogSize(Size size);

		TRegistrator HideCaptionText();

		TRegistrator Topmost();

		TRegistrator SetLoggerName(string loggerName, Guid loggerId);

		TRegistrator SetLoggerName(string loggerName, bool useTypeGuidAsLoggerId);

		TRegistrator OnCreated(Action<IPanelViewModel> onCreated);

		TRegistrator AllowGrouping();

		TRegistrator CaptionView<TView>();

	}

	/// <summary>
	/// Uses the same self-typed pattern as the main registrator, adding DefaultVisible and a
	/// ContentView overload with registerOnlyViewName.
	/// </summary>
	public interface ISinglePanelRegistrator<TViewModel> : IPanelRegistrator<TViewModel, ISinglePanelRegistrator<TViewModel>>
	{
		ISinglePanelRegistrator<TViewModel> DefaultVisible(bool visible);

		ISinglePanelRegistrator<TViewModel> ContentView<TView>(bool registerOnlyViewName)
			where TView : DependencyObject;
	}
}
