using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OBVENO.Types;
using DevExpress.Mvvm;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Localization;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.DrawingObjects;
using static SyveFen.Chartingg.ChartControl;

namespace ChartPanels;

/// <summary>
/// What the panel does when its own values change: it hands them on to the chart (its parameters,
/// trader and drawing objects), its linked panels and its commands.
/// </summary>
internal sealed partial class ChartPanelViewModel2
{
	private bool hideAllDrawingObjects;
	private bool lockAllDrawingObjects;

	/// <summary>
	/// Hidden drawing objects are neither drawn nor take the mouse.
	/// </summary>
	public bool HideAllDrawingObjects
	{
		get => hideAllDrawingObjects;
		set => SetValue(ref hideAllDrawingObjects, value, () => ForEachDrawingObject(d => d.Visible = !value), nameof(HideAllDrawingObjects));
	}

	/// <summary>
	/// Locked drawing objects stay drawn but can't be selected or moved.
	/// </summary>
	public bool LockAllDrawingObjects
	{
		get => lockAllDrawingObjects;
		set => SetValue(ref lockAllDrawingObjects, value, () => ForEachDrawingObject(d => d.Locked = value), nameof(LockAllDrawingObjects));
	}

	/// <summary>
	/// While trading is locked the chart trader refuses every order (with its message).
	/// </summary>
	public bool TradingIsLocked
	{
		get => Core.tradingContext.Locked;
		set
		{
			Core.tradingContext.Locked = value;
			RaisePropertyChanged(nameof(TradingIsLocked));
		}
	}

	private void ForEachDrawingObject(Action<DrawingObject> change)
	{
		foreach (var drawingObject in Core.Engine.DrawingObjects.GetCachedObjects())
			change(drawingObject);
		Core.DrawNow(ChartChangedArgs.Drawings);
	}

	/// <summary>
	/// Opens a panel of the given kind with the settings made here; the new panel links itself to
	/// this chart from the settings' parent chart id (ChartLinkExtensions.LinkParentChart).
	/// </summary>
	private void AddLinkedPanel<TViewModel>(Func<object> createSettings)
	{
		this.Resolve<IMessenger>().Send(new ShowPanelByTypeMessage(typeof(TViewModel), createSettings(), null, _ => { }));
	}

	public void AddLinkedPanel(IPanelViewModel panel)
	{
		if (!LinkedPanels.Contains(panel))
			LinkedPanels.Add(panel);
	}

	public void RemoveLinkedPanel(IPanelViewModel panel) => LinkedPanels.Remove(panel);

	/// <summary>
	/// Menu and data visibility decide most commands; they are asked again.
	/// </summary>
	private void UpdatePanelPermissions() => CommandManager.InvalidateRequerySuggested();

	private void OnDataVisibleBehaviorChanged(object sender, FlagPairEventArgs e) => UpdatePanelPermissions();

	private void UpdateDrawingObjectsState(object sender, EventArgs e) => UpdatePanelPermissions();

	private void OnChartingHotKeysChanged(object sender, PropertyChangedEventArgs e)
	{
		PanelViewModel.SettingsHotKeyTip = ChartingHotKeys.Properties.ToString();
	}

	private void OnPortfolioPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		ChartTrader.BalanceAvailable = selectedPortfolioValue?.BalanceAvailable;
	}

	private void OnContractChanged(Contract contract) => ApplyContractToPanels(contract);

	/// <summary>
	/// The instrument's data go through the panel's data visibility, which subscribes the chart
	/// (ISecuritySubscriber) to it.
	/// </summary>
	private void OnSelectedInstrumentChanged(InstrumentFeed oldValue, InstrumentFeed newValue)
		=> DataVisibleBehavior.SelectedInstrument = newValue;

	private void OnBarsTypeChanged(SyveFen.BarsType barsType)
	{
		Core.Parameters.BarsType = barsType;
	}

	private void OnChartTraderIsEnabledChanged(bool isEnabled)
	{
		Core.Parameters.ChartTraderIsEnabled = isEnabled;
		Core.DrawNow(ChartChangedArgs.Full);
	}

	private void UpdateHistogramInterval() => ApplyPriceInterval(HistogramInterval);

	private void UpdateTPlusLimit() => Core.tradingContext.TPlusLimit = SelectedTPlusLimit;

	private void UpdatePaintingMode() => Core.Parameters.CrosshairMode = PaintingMode;

	/// <summary>
	/// The panel's header (its replay view model) shows the chart's title where the chart follows
	/// another panel's instrument, as the tapes do.
	/// </summary>
	private void NotifyLayoutFilterChanged()
	{
		if (chartTitleProvider != null)
			chartTitleProvider.PanelTitle = chartTitleProvider.AllowChangeInstrument ? Strings.ChartTitle : DisplayTitle;
	}

	private Task MakeScreenShotAsync() =>
		View is FrameworkElement element ? element.CaptureAndOpenAsync(DisplayTitle) : Task.CompletedTask;

	/// <summary>
	/// The indicators dialog keeps its changes with OK and undoes them with Cancel.
	/// </summary>
	private static UICommand[] CreateLoButtons(IndicatorsViewModel viewModel) => new[]
	{
		new UICommand(MessageBoxResult.OK, Strings.OKButton, viewModel.OkCommand, isDefault: true),
		new UICommand(MessageBoxResult.Cancel, Strings.CancelButton, viewModel.CancelCommand, isCancel: true)
	};

	private static UICommand[] CreateAtnButtons(StrategiesViewModel viewModel) => new[]
	{
		new UICommand(MessageBoxResult.OK, Strings.OKButton, viewModel.OkCommand, isDefault: true),
		new UICommand(MessageBoxResult.Cancel, Strings.CancelButton, null, isCancel: true)
	};

	/// <summary>
	/// A drawing object's settings open in the panel's dialog.
	/// </summary>
	public void ShowDrawingObjectProperties(DrawingObject drawingObject) =>
		this.GetService<IDialogServiceEx>(EmbeddedStringLoader.Lookup(1805348252)).ShowChartSettings(drawingObject);
}
