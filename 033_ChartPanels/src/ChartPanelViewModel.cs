/*
 * Presents one chart panel of a workspace in the editor tree and lists fixes for its settings.
 * When the panel parameter changes, it reads the time frame title, the days to load and the
 * drawing objects, and puts the objects into a group of nodes. BuildProblems compares the days
 * count with ComputeBarCount for the panel's width and, when the returned flag is set, offers
 * SetupDays as a fix. Activate writes days the user chose back into the time frame settings. The
 * editor's TotalDrawingObjects is shared state: it grows by one for each node created here and
 * shrinks in RecalculateDrawingObjectCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ChartPanels;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common;

internal sealed class ChartPanelViewModel : DockPanelItem
{
	/// <summary>
	/// Chart settings given to the constructor; SetupDays and Activate use them, while
	/// OnParameterChanged and BuildProblems read the chart from the parameter instead.
	/// </summary>
	private readonly ChartSettings chartSettings;

	/// <summary>
	/// Конструктор с параметрами.
	/// </summary>
	public ChartPanelViewModel(WorkspaceEditorViewModel editor, WorkspaceItemViewModel item, WorkspaceSettings workspace, PanelSettings panel, ChartSettings settings) : base(editor, item, workspace, panel)
	{
		if (editor == null)
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255542));

		if (settings == null)
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255549));

		chartSettings = settings;
	}

	/// <summary>
	/// Таймфрейм.
	/// </summary>
	public string TimeFrame
	{
		get => timeFrame;
		private set
		{
			SetProperty(ref timeFrame, value, EmbeddedStringLoader.Lookup(1805330735));
		}
	}
	private string timeFrame;

	/// <summary>
	/// Кол-во дней, отображаемых на графике.
	/// </summary>
	public int DaysCount
	{
		get => daysCount;
		set
		{
			// The callback marks the days as chosen by hand and rebuilds the problem list, so a
			// later Activate writes the value into the time frame.
			SetProperty(ref daysCount, value, EmbeddedStringLoader.Lookup(1805255496), () =>
			{
				LoadCustomDays = true;
				RefreshProblems(true);
			});
		}
	}
	private int daysCount;

	/// <summary>
	/// Отображать дни заданные вручную.
	/// </summary>
	public bool LoadCustomDays
	{
		get => loadCustomDays;
		private set
		{
			loadCustomDays = value;
		}
	}
	private bool loadCustomDays;

	/// <summary>
	/// Groups detached from ItemsSource stay here so that Activate can pass them to RefreshAll.
	/// </summary>
	private readonly List<IActivatableItem> removedItems = new List<IActivatableItem>();

	public void DetachDrawingObject(ProblemGroup group)
	{
		ItemsSource.Remove(group);
		removedItems.Add(group);
	}

	private IActivatableItem CreateDrawingObjectsGroup(ChartSettings settings)
	{
		ProblemGroup group = new ProblemGroup(Strings.DrawingObjectsList, this, DrawingObjectType.DrawingObjectsList).SetParentViewModel(this);

		// Each node is made through CreateDrawingObject, so the editor total rises by the number
		// of drawing objects in the settings.
		group.ItemsSource.AddRange(settings.DrawingObjectses.Select(drawingObject => CreateDrawingObject(group, drawingObject)));
		return group;
	}

	private DrawingNodeViewModel CreateDrawingObject(ProblemGroup group, DrawingObject drawingObject)
	{
		WorkspaceEditorViewModel editor = GetWorkspace();
		int total = editor.TotalDrawingObjects;

		editor.TotalDrawingObjects = total + 1;
		return new DrawingNodeViewModel(GetWorkspace(), drawingObject, this, group).SetParentViewModel(group);
	}

	private Task SetupDays()
	{
		Size panelSize = GetWorkspace().ReadPanelSize(Panel.Name);
		// Passing null as the days count makes ComputeBarCount return a value based only on the
		// time frame and widths; assigning it through DaysCount sets LoadCustomDays and refreshes
		// the problems.
		int days = ChartLinkExtensions.ComputeBarCount(chartSettings.TimeFrame, (double)chartSettings.Width, panelSize.Width, default(int?)).Item1;

		DaysCount = days;
		return Task.FromResult(true);
	}

	protected override void OnParameterChanged(object parameter)
	{
		base.OnParameterChanged(parameter);

		ChartSettings chart = (ChartSettings) parameter;
		TimeFrameParameters parameters = chart.TimeFrame;

		if (parameters != null)
		{
			// Backing fields are written directly, so loading skips the DaysCount callback;
			// LoadCustomDays comes from the saved parameters instead.
			timeFrame = parameters.GetTimeFrameTitle();
			daysCount = ChartLinkExtensions.GetDaysToLoad(parameters);
			LoadCustomDays = parameters.LoadCustomDaysCount;
		}

		if (chart.DrawingObjectses.Any())
			ItemsSource.Add(CreateDrawingObjectsGroup(chart));

		// The node is expanded when it has children; otherwise IsExpanded is null, not false.
		IsExpanded = ItemsSource.Any() ? true : default(bool?);
	}

	/// <inheritdoc />
	protected override IEnumerable<FixItemViewModel> BuildProblems()
	{
		Size panelSize = GetWorkspace().ReadPanelSize(Panel.Name);
		ChartSettings chart = (ChartSettings) Panel.Parameter;
		(int days, bool maximum) = ChartLinkExtensions.ComputeBarCount(chart.TimeFrame, (double)chart.Width, panelSize.Width, DaysCount);

		// The fix text shows the current DaysCount next to the computed days, and this problem
		// comes before those of the base class.
		if (maximum)
		{
			yield return new FixItemViewModel(EmbeddedStringLoader.Lookup(1805255326), FormatExtensions.Put(Strings.RecommendationsChartLoadDays, DaysCount, days), SetupDays);
		}

		foreach (FixItemViewModel problem in base.BuildProblems())
		{
			yield return problem;
		}
	}

	/// <inheritdoc />
	public override void RecalculateDrawingObjectCount()
	{
		base.RecalculateDrawingObjectCount();

		WorkspaceEditorViewModel editor = GetWorkspace();
		int total = editor.TotalDrawingObjects;

		// Subtracts the nodes of every drawing-object list group; for example, a total of 10 with
		// one group of 3 nodes becomes 7.
		editor.TotalDrawingObjects = total - ItemsSource.OfType<ProblemGroup>().Where(d => d.ItemType == DrawingObjectType.DrawingObjectsList).Sum(d => d.ItemsSource.Count);
	}

	/// <inheritdoc />
	public override void Activate()
	{
		base.Activate();

		if (IsDeleted)
			return;

		// Without a value set by hand, the time frame parameters stay unchanged.
		if (LoadCustomDays)
		{
			TimeFrameParameters parameters = chartSettings.TimeFrame;
			if (parameters != null)
			{
				parameters.CustomDaysCount = DaysCount;
				parameters.LoadCustomDaysCount = true;
			}
		}

		ViewModelExtensions.RefreshAll(this, removedItems);
	}
}
