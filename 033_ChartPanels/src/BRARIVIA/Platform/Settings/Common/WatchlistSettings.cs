/*
 * Plain settings object for a watchlist: the listed contracts, the selected contract, display
 * options and column settings. Contracts are kept in two parallel forms, as numeric ids and as
 * ContractIdentifier values, and the selected contract is kept the same way. Each property only
 * reads and writes its backing field, with no checks. Only the constructor supplies defaults.
 */
using System;

using BRARIVIA.Core.Models;

namespace BRARIVIA.Platform.Settings.Common;

public class WatchlistSettings
{
	private long[]? contracts;

	private ContractIdentifier[]? contractIdentifiers;

	private string? gridLayout;

	private string? name;

	private bool showStatusBar;

	private UpdateRates updateRate;

	private long? selectedContractId;

	private ContractIdentifier? selectedContractIdentifier;

	private double fontSize;

	private int rowHeight;

	private WatchlistColumnSettings[]? columns;

	public long[]? Contracts
	{
		get => contracts;
		set => contracts = value;
	}

	public ContractIdentifier[]? ContractIdentifiers
	{
		get => contractIdentifiers;
		set => contractIdentifiers = value;
	}

	public string? GridLayout
	{
		get => gridLayout;
		set => gridLayout = value;
	}

	public string? Name
	{
		get => name;
		set => name = value;
	}

	public bool ShowStatusBar
	{
		get => showStatusBar;
		set => showStatusBar = value;
	}

	public UpdateRates UpdateRate
	{
		get => updateRate;
		set => updateRate = value;
	}

	public long? SelectedContractId
	{
		get => selectedContractId;
		set => selectedContractId = value;
	}

	public ContractIdentifier? SelectedContractIdentifier
	{
		get => selectedContractIdentifier;
		set => selectedContractIdentifier = value;
	}

	public double FontSize
	{
		get => fontSize;
		set => fontSize = value;
	}

	public int RowHeight
	{
		get => rowHeight;
		set => rowHeight = value;
	}

	public WatchlistColumnSettings[]? Columns
	{
		get => columns;
		set => columns = value;
	}

	/// <summary>
	/// These defaults hold only for a newly built object. The status bar is shown, the update rate
	/// is Medium, the font size is 12.0 and the row height is 22. Columns starts as an empty array
	/// rather than null, so it can be enumerated at once.
	/// </summary>
	public WatchlistSettings()
	{
		ShowStatusBar = true;
		UpdateRate = UpdateRates.Medium;
		Columns = Array.Empty<WatchlistColumnSettings>();
		FontSize = 12.0;
		RowHeight = 22;
	}
}
