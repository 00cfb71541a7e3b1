/*
 * Builds a chart-panel layout from interview data while a splash screen is shown. Contracts are
 * grouped by market and analyst images are collected. For each market 1 to 5 present in the
 * grouping, a set of contract panels is opened under a fixed id string and given the next dock
 * rectangle. Panel opening is batched between BeginUpdate and EndUpdate, and the finally block
 * also activates panels and closes the splash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.SystemStatistics.Models;

#pragma warning disable 1591
#pragma warning disable CS0649

namespace ChartPanels;

#nullable enable

internal sealed partial class MainViewModel
	: DockingViewModelBase<PlatformSettings>, IPOCOViewModel
{
#region Private methods

	private void ApplyInterviewLayout(InterviewData data)
	{
		var service = GetService<ISplashScreenManagerService>();
		var dispatcherService = GetService<IDispatcherService>();

		// Declared before the try so the finally block can read it; if the try fails before any
		// set opens, it stays empty and every panel in the workspace is activated.
		var modulesTypes = new HashSet<string>();
		try
		{
			var workspaceViewModel = ActiveWorkspace;

			service.ViewModel = new DXSplashScreenViewModel
			{
				IsIndeterminate = true,
				Title = Strings.CreatingModules,
				Subtitle = Strings.WaitPlease,
				Copyright = string.Empty,
				Status = string.Empty,
				Logo = new(string.Empty, UriKind.Relative)
			};

			service.Show();

			var instruments = InstrumentExtensions.GroupContractsByMarket(instrumentsProvider, data);

			var modules = InstrumentExtensions.GetAnalystImages(data).ToArray();

			// Rectangles are requested for instruments.Count markets and handed out in order; once
			// the enumerator runs out, null is passed for that market's rectangle.
			using var panelsRects = InstrumentExtensions.GetDockLayoutRects(dockLayoutManager, instruments.Count).GetEnumerator();

			DistributeContracts(instruments, modules);

			dockLayoutManager.BeginUpdate();

			// Passed by ref so each OpenContractPanels call continues numbering from where the
			// previous set stopped.
			var panelNumber = 0;

			// Markets are checked in the fixed order 1 to 5, and a missing key does not consume a
			// rectangle, so with only markets 1 and 3 present, market 3 receives the second
			// rectangle.
			if (instruments.TryGetValue(1, out var market1Contracts))
			{
				modulesTypes.Add(
					OpenContractPanels(workspaceViewModel, market1Contracts,
						"8ba521c8-e847-45cc-ac62-ced01ea1d6b9", modules, ref panelNumber,
						panelsRects.MoveNext() ? panelsRects.Current : null));
			}

			if (instruments.TryGetValue(2, out var market2Contracts))
			{
				modulesTypes.Add(
					OpenContractPanels(workspaceViewModel, market2Contracts,
						"e4061f15-46a0-4471-866a-80ac1a42fbab", modules, ref panelNumber,
						panelsRects.MoveNext() ? panelsRects.Current : null));
			}

			if (instruments.TryGetValue(3, out var market3Contracts))
			{
				modulesTypes.Add(
					OpenContractPanels(workspaceViewModel, market3Contracts,
						"e3a37429-fc1b-41d1-9e72-fa970aeb7f0f", modules, ref panelNumber,
						panelsRects.MoveNext() ? panelsRects.Current : null));
			}

			if (instruments.TryGetValue(4, out var market4Contracts))
			{
				modulesTypes.Add(
					OpenContractPanels(workspaceViewModel, market4Contracts,
						"8b036953-5bd3-409a-b195-88ee9fb7b915", modules, ref panelNumber,
						panelsRects.MoveNext() ? panelsRects.Current : null));
			}

			if (instruments.TryGetValue(5, out var market5Contracts))
			{
				modulesTypes.Add(
					OpenContractPanels(workspaceViewModel, market5Contracts,
						"635467f2-a96d-4393-8b3d-98414c3230a0", modules, ref panelNumber,
						panelsRects.MoveNext() ? panelsRects.Current : null));
			}
		}
		finally
		{
			dockLayoutManager.EndUpdate();

			// modulesTypes holds the ids of the panels opened for the sets. Only the other
			// panels are activated.
			foreach (var panel in ActiveWorkspace.PanelsSource.Where(panel => !modulesTypes.Contains(panel.Id)))
			{
				panel.IsActive = true;
			}
			
			// The close is queued on the dispatcher rather than run immediately.
			dispatcherService.BeginInvoke(() => service.Close());
		}
	}
#endregion
}
