/*
 * Holds four colors and a font size as bindable properties, with localized display names grouped
 * under one category for a settings editor. Values live in the DevExpress ViewModelBase property
 * store. LoadSettings copies them in from a BidAskTapeSettings object and SaveSettings writes them
 * back, so edits reach the settings object only when SaveSettings is called.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DevExpress.Mvvm;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.BidAskTape;
using Color = System.Windows.Media.Color;

internal sealed class BidAskTapeViewModel2 : ViewModelBase
{
	public BidAskTapeViewModel2()
	{
		// Only FontSize gets a starting value; the colors keep the default Color until
		// LoadSettings runs.
		FontSize = 12;
	}

	[Display(ResourceType = typeof(Strings), Name = nameof(Strings.BackGround), GroupName = "CategoryMain")]
	public Color Background
	{
		get => GetProperty(() => Background);
		set => SetProperty(() => Background, value);
	}

	[Display(ResourceType = typeof(Strings), Name = nameof(Strings.BuyColor), GroupName = "CategoryMain")]
	public Color BuyColor
	{
		get => GetProperty(() => BuyColor);
		set => SetProperty(() => BuyColor, value);
	}

	[Display(ResourceType = typeof(Strings), Name = nameof(Strings.SellColor), GroupName = "CategoryMain")]
	public Color SellColor
	{
		get => GetProperty(() => SellColor);
		set => SetProperty(() => SellColor, value);
	}

	[Display(ResourceType = typeof(Strings), Name = nameof(Strings.BetweenColor), GroupName = "CategoryMain")]
	public Color BetweenColor
	{
		get => GetProperty(() => BetweenColor);
		set => SetProperty(() => BetweenColor, value);
	}

	/// <summary>
	/// The 3 to 100 range applies only where a validator reads the attribute; LoadSettings assigns
	/// FontSize without checking it.
	/// </summary>
	[Display(ResourceType = typeof(Strings), Name = nameof(Strings.FontSize), GroupName = "CategoryMain")]
	[Range(typeof(double), "3", "100")]
	public double FontSize
	{
		get => GetProperty(() => FontSize);
		set => SetProperty(() => FontSize, value);
	}

	public void LoadSettings(BidAskTapeSettings settings)
	{
		Background = settings.Background;
		BuyColor = settings.BuyColor;
		SellColor = settings.SellColor;
		BetweenColor = settings.BetweenColor;
		FontSize = settings.FontSize;
	}

	public void SaveSettings(BidAskTapeSettings settings)
	{
		settings.Background = Background;
		settings.BuyColor = BuyColor;
		settings.SellColor = SellColor;
		settings.BetweenColor = BetweenColor;
		settings.FontSize = FontSize;
	}
}
