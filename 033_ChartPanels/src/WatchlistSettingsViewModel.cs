/*
 * Edits a watchlist's settings through a property editor. OnModelChanged copies the name, status
 * bar flag, update rate, font size and row height from the model into change-notifying properties,
 * and CopyTo writes those same five values to a target settings object. Display attributes supply
 * localized labels, groups and order. The color properties are hidden from browsing and are
 * neither loaded nor copied here.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using Utils.Common.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using Color = System.Windows.Media.Color;

internal sealed class WatchlistSettingsViewModel : ModelViewModelBase<WatchlistSettings>
{
	/// <summary>
	/// These backing fields hold the only state that OnModelChanged and CopyTo move between the
	/// view model and the settings.
	/// </summary>
	private string _name;
	private bool _showStatusBar;
	private UpdateRates _updateRate;
	private double _fontSize;
	private int _rowHeight;

	[Browsable(false)]
	public Color NullColor { get; set; }

	[Browsable(false)]
	public Color BestAskColor { get; set; }

	[Browsable(false)]
	public Color BestBidColor { get; set; }

	[Browsable(false)]
	public Color Background { get; set; }

	[Browsable(false)]
	public Color AlternativeBackground { get; set; }

	[Browsable(false)]
	public Color Foreground { get; set; }

	[Browsable(false)]
	public Color SelectionColor { get; set; }

	[Browsable(false)]
	public Color FocusedRowColor { get; set; }

	[Browsable(false)]
	public Color SelectionForegroundColor { get; set; }

	[Browsable(false)]
	public Color UnfocusedColor { get; set; }

	[Browsable(false)]
	public Color DownColor { get; set; }

	[Browsable(false)]
	public Color UpColor { get; set; }

	[Browsable(false)]
	public Color IntermediateColor { get; set; }

	[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Name), Description = nameof(Strings.WatchlistNameDescription), GroupName = nameof(Strings.Common),
		 Order = 1)]
	public string Name
	{
		get => _name;
		set => SetProperty(ref _name, value);
	}

	[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowStatusBar), Description = nameof(Strings.ShowStatusBarDescription), GroupName = nameof(Strings.Common), Order = 2)]
	public bool ShowStatusBar
	{
		get => _showStatusBar;
		set => SetProperty(ref _showStatusBar, value);
	}

	[Display(ResourceType = typeof(Strings), Name = nameof(Strings.UpdateRate), GroupName = nameof(Strings.Common), Order = 3)]
	public UpdateRates UpdateRate
	{
		get => _updateRate;
		set => SetProperty(ref _updateRate, value);
	}

	[Display(ResourceType = typeof(Strings), Name = nameof(Strings.FontSize), GroupName = nameof(Strings.VisualSettings), Order = 4)]
	[Range(8d, 50d)]
	public double FontSize
	{
		get => _fontSize;
		set => SetProperty(ref _fontSize, value);
	}

	[Display(ResourceType = typeof(Strings), Name = nameof(Strings.RowsHeight), GroupName = nameof(Strings.VisualSettings), Order = 5)]
	[Range(7, 100)]
	public int RowHeight
	{
		get => _rowHeight;
		set => SetProperty(ref _rowHeight, value);
	}

	public void CopyTo(WatchlistSettings other)
	{
		// A null target throws before any field is written, so the copy never happens only in
		// part.
		if (other == null)
			throw new ArgumentNullException(nameof(other));

		other.Name = Name;
		other.ShowStatusBar = ShowStatusBar;
		other.UpdateRate = UpdateRate;
		other.FontSize = FontSize;
		other.RowHeight = RowHeight;
	}

	protected override void OnModelChanged(WatchlistSettings model)
	{
		// The values are assigned through the properties rather than the fields, so each setter
		// runs. The model must be non-null because it is dereferenced without a check.
		Name = model.Name;
		ShowStatusBar = model.ShowStatusBar;
		UpdateRate = model.UpdateRate;
		FontSize = model.FontSize;
		RowHeight = model.RowHeight;
	}
}
