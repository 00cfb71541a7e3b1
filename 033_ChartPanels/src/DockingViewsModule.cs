/*
 * Autofac module that registers the docking and panel view types with the container when the
 * module is loaded. Most types go through the RegisterView extension, which takes two boolean
 * flags and, for some views, a string key. Five types are registered with plain RegisterType
 * instead, so they get no key or flags. The registrations share no state and run in a single Load
 * call.
 */
using Autofac;
using ChartPanels;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Views;
using BRARIVIA.Docking.Views.Layouts;
using BRARIVIA.Docking.Views.Panels;
using BRARIVIA.Docking.Views.Workspaces;

public sealed class DockingViewsModule : Module
{
	protected override void Load(ContainerBuilder builder)
	{
		// Keeps the base Module.Load behaviour before this module adds its own registrations.
		base.Load(builder);
		// The first nine registrations pass an explicit string key. The other RegisterView calls
		// use the overload without one, apart from the two embedded-string lookups further down.
		builder.RegisterView<WorkspacesListView>("User", false, false);
		builder.RegisterView<LayoutsSettingsView>("LayoutsSettings", false, false);
		builder.RegisterView<ClosingPanelsView>("ClosingPanels", false, false);
		builder.RegisterView<InputTextView>("InputText", false, false);
		builder.RegisterView<SettingsPanelView>("Settings", false, false);
		builder.RegisterView<ParameterView>("ParameterView", false, false);
		builder.RegisterView<ParameterTemplatesListView>("ParameterTemplates", false, false);
		builder.RegisterView<MessageBoxView>("Message", false, false);
		builder.RegisterView<ClosingWorkspaceView>("ClosingWorkspace", false, false);
		builder.RegisterView<PlaceholderView4>(false, false);
		builder.RegisterView<AuxiliaryView>(false, false);
		builder.RegisterView<DockedViewHost>(false, false);
		builder.RegisterView<TextEditorView>(false, false);
		// Only a few views pass true for the flags. Three have both flags true: this one,
		// GridDialogView2 and IndicatorSelector. GridDialogView and HostedView have only the first
		// flag true. Every other RegisterView call passes false, false.
		builder.RegisterView<InstrumentSelectionView>(true, true);
		builder.RegisterView<GridDialogView2>(true, true);
		builder.RegisterView<DialogsView>(false, false);
		builder.RegisterView<InfoView>(false, false);
		builder.RegisterView<ComponentUserControl>(false, false);
		builder.RegisterView<DialogView>(false, false);
		builder.RegisterView<DashboardView>(false, false);
		builder.RegisterView<GridDialogView>(true, false);
		builder.RegisterView<InfoView2>(false, false);
		builder.RegisterView<AuxiliaryView2>(false, false);
		builder.RegisterView<HostedView>(true, false);
		builder.RegisterView<IndicatorSelector>(true, true);
		builder.RegisterView<GridView>(false, false);
		builder.RegisterView<StatusView>(false, false);
		builder.RegisterView<SplashView>(false, false);
		builder.RegisterView<SimpleView>(false, false);
		builder.RegisterView<LayoutPlaceholderView>(false, false);
		builder.RegisterView<BlankView>(false, false);
		builder.RegisterView<EmptyView>(false, false);
		builder.RegisterView<DialogHostView3>(false, false);
		builder.RegisterView<IEditorTemplate>(false, false);
		builder.RegisterView<TradeEditView>(false, false);
		builder.RegisterView<AdjustMarginView>(false, false);
		builder.RegisterView<InterviewSetupView>(false, false);
		builder.RegisterView<StrategyGroupSettingsView>(false, false);
		builder.RegisterView<DrawingObjectSettingsView>(false, false);
		builder.RegisterView<PropertyGridView2>(false, false);
		builder.RegisterView<AuxiliaryView3>(false, false);
		builder.RegisterView<DataContextAwareView>(false, false);
		builder.RegisterView<DialogHostView>(false, false);
		builder.RegisterView<AuxiliaryView4>(false, false);
		builder.RegisterView<GridColumnsView3>(false, false);
		builder.RegisterView<SearchGridView>(false, false);
		builder.RegisterView<ButtonEditView>(false, false);
		builder.RegisterView<LinkedGridView>(false, false);
		builder.RegisterView<PanelUserControl>(false, false);
		builder.RegisterView<DialogHostView2>(false, false);
		builder.RegisterView<SearchGridView2>(false, false);
		builder.RegisterView<ViewUserControl>(false, false);
		// These five use plain Autofac RegisterType, so each resolves as its own concrete type
		// with a new instance per dependency. They also skip whatever RegisterView adds for the
		// other views.
		builder.RegisterType<GridSimpleView>();
		builder.RegisterType<InstrumentGridView>();
		builder.RegisterType<ChartContentView>();
		builder.RegisterType<GridColumnsView2>();
		builder.RegisterType<AuxiliaryView5>();
		builder.RegisterView<TwoColumnView>(false, false);
		// The key for this view and for TreeListView2 below is read by numeric id from the
		// embedded string table at load time. It is not written out here, and changing the id
		// changes the key.
		builder.RegisterView<TreeListDialogView>(EmbeddedStringLoader.Lookup(1805346242), false, false);
		builder.RegisterView<HyperlinkPanel>(false, false);
		builder.RegisterView<TreeListView2>(EmbeddedStringLoader.Lookup(1805346260), false, false);
		builder.RegisterView<AuxiliaryView6>(false, false);
		builder.RegisterView<AuxiliaryView7>(false, false);
		builder.RegisterView<FlyoutHostControl>(false, false);
		builder.RegisterView<AuxiliaryView8>(false, false);
		builder.RegisterView<SettingsPanelControl>(false, false);
		builder.RegisterView<DelegateHostView>(false, false);
		builder.RegisterView<PlaceholderView5>(false, false);
		builder.RegisterView<PlaceholderView3>(false, false);
		builder.RegisterView<SlideOutView>(false, false);
		builder.RegisterView<ResourceView>(false, false);
		builder.RegisterView<ChangeMarginTypeDialog>(false, false);
	}
}
