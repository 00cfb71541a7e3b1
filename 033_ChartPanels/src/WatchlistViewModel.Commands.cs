/*
 * Handles the watchlist's commands and draws its delta and value cells. Each open-panel command
 * takes the selected item's contract and opens a panel seeded with its identifiers and
 * CreatePanelParameter(). The visible can-execute checks depend on
 * ReplayStateListenerBehavior.AllowChangeInstrument, and the open checks also need a selected
 * item. Adding runs a multi-select contract dialog through CreateItems into AddInstruments.
 * Removing changes ItemsSource under syncLock, disposes each removed item and then clears the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using ChartPanels;
using BRARIVIA.Attributes;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Core.Models;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.SmartDOM;
using BRARIVIA.Platform.Settings.SmartTape;
using BRARIVIA.Platform.Settings.AllPrices;
using BRARIVIA.Platform.Settings.BidAskTape;
using Point = System.Drawing.Point;
using WatchlistItem = ChartPanels.WatchlistItemViewModel;

internal sealed partial class WatchlistViewModel : LoggerSourceViewModelBase, IParameterizedViewModel<WatchlistSettings>, IClosableViewModel, IWithPanelTitle, IWithDisplayTitle, ISupportInitialize, IChangeNotifier, IContractHolder, IContentVisibility
{
	public DevExpress.Mvvm.IDelegateCommand AddInstrumentCommand => addInstrumentCommand;

	/// <summary>
	/// Checks only the replay flag and not the selection, unlike the open-panel checks below.
	/// </summary>
	private bool CanChangeInstrument()
	{
		return ReplayStateListenerBehavior.AllowChangeInstrument;
	}

	private void ShowAddInstrumentDialog()
	{
		DialogResult<IEnumerable<Contract>> dialogResult = DialogExtensions2.SelectContracts(this.GetService<IDialogServiceEx>(EmbeddedStringLoader.Lookup(1805348252)), this, new SelectionOptions
		{
			MultiSelect = true
		}, null);
		// A cancelled dialog returns without creating items or showing a message.
		if (!dialogResult.IsOk)
		{
			return;
		}
		IEnumerable<Contract> result = dialogResult.Result;
		Func<Contract, ContractIdentifier> selector = contract => contract.Identifier;
		// The array is built once, so CreateItems runs a single time and the empty check and
		// AddInstruments see the same items.
		WatchlistItem[] items = CreateItems(result.Select(selector)).ToArray();
		// When no items come back, an information box is shown and AddInstruments is not called
		// with an empty array.
		if (items.Length == 0)
		{
			DialogExtensions3.ShowConfiguredMessageBox(this, Strings.InstrumentsNotSelected, Strings.Watchlist, MessageBoxButton.OK, MessageBoxImage.Information, EmbeddedStringLoader.Lookup(1805337803));
		}
		else
		{
			AddInstruments(items, false);
		}
	}

	public DevExpress.Mvvm.IDelegateCommand DeleteInstrumentCommand => deleteInstrumentCommand;

	private void RemoveSelectedInstruments()
	{
		// The selection is copied first, so removing items from ItemsSource and clearing
		// SelectedItems cannot disturb the loop.
		WatchlistItem[] selected = SelectedItems.Cast<WatchlistItem>().ToArray();
		lock (syncLock)
		{
			foreach (WatchlistItem item in selected)
			{
				ItemsSource.Remove(item);
				// Each item is disposed only after it has left ItemsSource, and both steps happen
				// inside the lock.
				item.Dispose();
			}
		}
		SelectedItems.Clear();
		SelectedItem = null;
	}

	public DevExpress.Mvvm.IDelegateCommand OpenChartCommand => openChartCommand;

	private bool CanOpenChart()
	{
		// The command needs a selected item and the replay flag; with no selection it returns
		// false without reading the flag.
		if (SelectedItem != null)
		{
			return ReplayStateListenerBehavior.AllowChangeInstrument;
		}
		return false;
	}

	private void OpenChart()
	{
		Contract contract = SelectedItem.Instrument.GetContract();
		// Unlike the other open commands, the chart settings also copy the contract's continuous
		// flag.
		this.ShowPanelViewModel<ChartPanelViewModel2>(() => new ChartSettings
		{
			IsContinious = contract.IsContinuos,
			ContractId = contract.Identifier.ObvenoId,
			ContractIdentifier = contract.Identifier
		}, null, CreatePanelParameter());
	}

	public DevExpress.Mvvm.IDelegateCommand OpenSmartDOMCommand => openSmartDOMCommand;

	private bool CanOpenSmartDOM()
	{
		if (SelectedItem != null)
		{
			return ReplayStateListenerBehavior.AllowChangeInstrument;
		}
		return false;
	}

	private void OpenSmartDOM()
	{
		Contract contract = SelectedItem.Instrument.GetContract();
		this.ShowPanelViewModel<SmartDomViewModel>(() => new SmartDOMSettings
		{
			ContractId = contract.Identifier.ObvenoId,
			ContractIdentifier = contract.Identifier
		}, null, CreatePanelParameter());
	}

	public DevExpress.Mvvm.IDelegateCommand OpenSmartTapeCommand => openSmartTapeCommand;

	private bool CanOpenSmartTape()
	{
		if (SelectedItem != null)
		{
			return ReplayStateListenerBehavior.AllowChangeInstrument;
		}
		return false;
	}

	private void OpenSmartTape()
	{
		Contract contract = SelectedItem.Instrument.GetContract();
		this.ShowPanelViewModel<SmartTapeViewModel>(() => new SmartTapeSettings
		{
			ContractId = contract.Identifier.ObvenoId,
			ContractIdentifier = contract.Identifier
		}, null, CreatePanelParameter());
	}

	public DevExpress.Mvvm.IDelegateCommand OpenBidAskTapeCommand => openBidAskTapeCommand;

	private void OpenBidAskTape()
	{
		// SelectedItem is dereferenced without a null check, so it must be set before this runs.
		Contract contract = SelectedItem.Instrument.GetContract();
		this.ShowPanelViewModel<BidAskTapeViewModel>(() => new BidAskTapeSettings
		{
			ContractId = contract.Identifier.ObvenoId,
			ContractIdentifier = contract.Identifier
		}, null, CreatePanelParameter());
	}

	public DevExpress.Mvvm.IDelegateCommand OpenAllPriceCommand => openAllPriceCommand;

	private void OpenAllPrices()
	{
		Contract contract = SelectedItem.Instrument.GetContract();
		this.ShowPanelViewModel<AllPricesViewModel>(() => new AllPricesSettings
		{
			ContractId = contract.Identifier.ObvenoId,
			ContractIdentifier = contract.Identifier
		}, null, CreatePanelParameter());
	}

	public ICommand ResetCommand => resetColumnsCommand;

	public ICommand SelectAllCommand => focusRequestCommand;

	private bool HasItems()
	{
		return ItemsSource.Count > 0;
	}

	/// <summary>
	/// Marks every item as selected and adds all of them to SelectedItems, then raises HasChanged
	/// so the change is recorded.
	/// </summary>
	private void SelectAll()
	{
		foreach (WatchlistItem item in ItemsSource)
		{
			item.IsSelected = true;
		}
		SelectedItems.AddRange(ItemsSource);
		HasChanged = true;
	}

	private void MarkChanged()
	{
		HasChanged = true;
	}

	/// <summary>
	/// The colour follows the sign of Delta: null uses emptyColor, above zero positiveColor, zero
	/// zeroColor, below zero negativeColor. A non-zero delta also draws a 10-pixel triangle at the
	/// left, and the text is shifted right by that width.
	/// </summary>
	private void DrawDeltaIndicator(RenderContext context, DeltaValue value, RenderFont font, Rectangle bounds, Color zeroColor, Color positiveColor, Color negativeColor, Color emptyColor)
	{
		Color fill;
		decimal? delta = value.Delta;
		if (!delta.HasValue)
		{
			fill = emptyColor;
		}
		else
		{
			decimal valueOrDefault = delta.GetValueOrDefault();
			if (valueOrDefault > 0m)
			{
				fill = positiveColor;
			}
			else if (valueOrDefault == 0m)
			{
				fill = zeroColor;
			}
			else
			{
				fill = negativeColor;
			}
		}
		Color color = fill;
		int textLeft = bounds.Left;
		int textWidth = bounds.Width;
		if ((delta = value.Delta).GetValueOrDefault() > 0m && delta.HasValue)
		{
			// Up arrow: with bounds (0,0,50,20) the midpoint is 10, so the points are (0,15),
			// (5,5), (10,15), and the text box starts at x=10 with width 40.
			int baseY = bounds.Top + bounds.Height / 2 + 5;
			int arrowRight = bounds.Left + 10;
			textLeft = arrowRight;
			textWidth -= 10;
			Point[] arrow = new Point[3];
			Point point = new Point(bounds.Left, baseY);
			arrow[0] = point;
			point = new Point(bounds.Left + 5, bounds.Top + bounds.Height / 2 - 5);
			arrow[1] = point;
			point = new Point(arrowRight, baseY);
			arrow[2] = point;
			context.FillPolygon(color, arrow);
		}
		else
		{
			delta = value.Delta;
			if (delta.GetValueOrDefault() < 0m && delta.HasValue)
			{
				// Down arrow: the same bounds give (0,5), (5,15), (10,5), with the apex below the
				// base.
				int baseY = bounds.Top + bounds.Height / 2 - 5;
				int arrowRight = bounds.Left + 10;
				textLeft = arrowRight;
				textWidth -= 10;
				Point[] arrow = new Point[3];
				Point point = new Point(bounds.Left, baseY);
				arrow[0] = point;
				point = new Point(bounds.Left + 5, bounds.Top + bounds.Height / 2 + 5);
				arrow[1] = point;
				point = new Point(arrowRight, baseY);
				arrow[2] = point;
				context.FillPolygon(color, arrow);
			}
		}
		// Bounds narrower than the 10-pixel arrow would give a negative width, so it is clamped to
		// zero.
		textWidth = Math.Max(textWidth, 0);
		context.DrawString(value.GetDisplayText(), font, color, new Rectangle(textLeft, bounds.Top, textWidth, bounds.Height), farTextFormat);
	}

	private void DrawValueCell(RenderContext context, DeltaValue value, RenderFont font, Rectangle bounds, int padding, bool skipFill, Color valueColor, Color fillColor, Color emptyColor)
	{
		decimal? current = null;
		// The background is filled only when filling is allowed and Value is greater than zero;
		// zero, negative and null values stay unfilled.
		if (!skipFill)
		{
			current = value.Value;
			decimal valueOrDefault = current.GetValueOrDefault();
			if (valueOrDefault > 0m && current.HasValue)
			{
				context.FillRectangle(fillColor, bounds);
			}
		}
		string text = value.GetDisplayText();
		current = value.Value;
		// The text colour is emptyColor when Value is null. The text is inset by padding on both
		// sides: width 30 with padding 4 gives x+4 and width 22, and width 6 gives -2, which is
		// clamped to 0.
		context.DrawString(text, font, (!current.HasValue) ? emptyColor : valueColor, new Rectangle(bounds.X + padding, bounds.Y, Math.Max(bounds.Width - padding * 2, 0), bounds.Height), farTextFormat);
	}

	private bool IsCompatibleInstrument(WatchlistItem item)
	{
		InstrumentFilter filter = new InstrumentFilter();
		filter.Instrument = item;
		// An empty watchlist accepts any item; otherwise every existing item must pass the filter
		// built around the candidate.
		if (ItemsSource.Count != 0)
		{
			return ItemsSource.All(filter.IsSameInstrument);
		}
		return true;
	}

	private bool AllItemsMatch(WatchlistItem item)
	{
		InstrumentMatcher matcher = new InstrumentMatcher();
		matcher.Quote = item;
		// All returns true on an empty ItemsSource, so the first item always passes this check.
		return ItemsSource.All(matcher.IsOtherInstrument);
	}

	private bool IsInContractList(Contract contract)
	{
		// Membership is decided by the contract's identifier alone.
		return contractIdentifiers.Contains(contract.Identifier);
	}

	private InstrumentFeed GetContractEntry(Contract contract)
	{
		return contractCache.FindInstrumentByIdentifier(contract.Identifier);
	}

	/// <summary>
	/// Holds a target identifier so its method can be passed as a predicate that compares each
	/// item's contract identifier with ==.
	/// </summary>
	private sealed class InstrumentIdentifierMatcher
	{
		public ContractIdentifier TargetIdentifier;

		internal bool IsSameInstrument(WatchlistItem item)
		{
			return item.Instrument.GetContract().Identifier == TargetIdentifier;
		}
	}

	private sealed partial class InstrumentFilter
	{
		/// <summary>
		/// Must be assigned before the filter's predicate is used, as IsCompatibleInstrument does.
		/// </summary>
		public WatchlistItem Instrument;
	}
}
