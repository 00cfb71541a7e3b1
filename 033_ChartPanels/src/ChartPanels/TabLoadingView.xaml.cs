using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Core;

namespace ChartPanels;

internal sealed class TabLoadingView : UserControl, IComponentConnector {
	private readonly Dictionary<object, LoadingDecorator> decorators = new();

	internal	TextBlock		HeaderText;

	internal	DXTabControl	Tabs;

	private		bool			contentLoaded;

	public TabLoadingView() {
		InitializeComponent();
		Loaded += OnLoaded;
	}

	private void OnLoaded(object d, RoutedEventArgs s) {
		Loaded -= OnLoaded;
		if (base.DataContext is StatisticsViewModel viewModel) {
			viewModel.Initialize();
		}
	}

	private void OnTabSelectionChanged(object d, TabControlSelectionChangedEventArgs s) {
		DXTabControl tabControl = (DXTabControl)d;
		LoadTab(tabControl, s.NewSelectedItem);
	}

	private void LoadTab(DXTabControl d, object s) {
		if (s is not StatisticsHeaderViewModelBase cast) {
			return;
		}

		DXTabItem tabItem = d.GetTabItem(s);
		if (tabItem == null) {
			return;
		}

		if (!decorators.TryGetValue(s, out var loadingDecorator)) {
			loadingDecorator = (decorators[s] = new LoadingDecorator {
				OwnerLock = SplashScreenLock.LoadingContent,
				DataContext = cast,
				UseFadeEffect = false
			});
		}

		tabItem.Content = loadingDecorator;
		if (loadingDecorator.LoadingChild == null) {
			loadingDecorator.IsSplashScreenShown = base.IsVisible;
			base.Dispatcher.BeginInvoke((StatisticsHeaderViewModelBase row) => {
				Control control = row switch {
					StatisticsPage _ => new GridSimpleView(), 
					EquityStatisticsPanel _ => new EquityStatisticsView(), 
					ExecutionsViewModel _ => new ChartContentView(), 
					TradeJournalViewModel _ => new InstrumentGridView(), 
					OrdersViewModel _ => new GridColumnsView2(), 
					_ => null, 
				};
				loadingDecorator.LoadingChild = control;
				loadingDecorator.IsSplashScreenShown = false;
			}, DispatcherPriority.Background, new object[1] { cast });
		}
	}

	private void OnTabsLoaded(object d, RoutedEventArgs s) {
		DXTabControl tabControl = (DXTabControl)d;
		LoadTab(tabControl, tabControl.SelectedItemContent);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target) {
		switch (connectionId) {
		case 1:
			HeaderText = (TextBlock)target;
			break;
		case 2:
			Tabs = (DXTabControl)target;
			Tabs.Loaded += OnTabsLoaded;
			Tabs.SelectionChanged += OnTabSelectionChanged;
			break;
		default:
			contentLoaded = true;
			break;
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
	public void InitializeComponent() {
		if (!contentLoaded) {
			contentLoaded = true;
			Application.LoadComponent(this, new Uri(EmbeddedStringLoader.Lookup(1805273124), UriKind.Relative));
		}
	}
}
