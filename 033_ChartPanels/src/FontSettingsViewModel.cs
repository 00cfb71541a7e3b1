/*
 * Edits a System.Drawing font as separate bindable parts (name, size, WPF weight and style,
 * underline and strikeout), each stored through DevExpress ViewModelBase property storage.
 * Assigning Font splits it into those parts via FromFont, and ToDrawingFont builds a new font back
 * from them. Changing Underline or Strikeout rebuilds a WPF TextDecorationCollection for display.
 * Choosing a style entry sets weight and italic together. The sample texts, four style choices and
 * font names are filled once in the constructor.
 */
using DevExpress.Mvvm;

using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;

using ChartPanels;

using Utils.Common.Collections;

using FontStyle = System.Windows.FontStyle;

public sealed class FontSettingsViewModel : ViewModelBase
{
	public FontSettingsViewModel()
	{
		// The iterators are materialized with ToArray because re-enumerating them would create new
		// instances, and FromFont must pick an object that is actually in FontStylesSource.
		SampleTextsSource = SampleTexts.ToArray();
		FontStylesSource = Styles.ToArray();
		TextDecorationsSource = new TextDecorationCollection();

		FontNamesSource = GetFontsList();
	}

	public Font Font
	{
		get => GetProperty<Font>(() => Font);
		// FromFont runs as the change callback, so assigning a Font overwrites every individual
		// part and the style selection.
		set => SetProperty(() => Font, value, () => FromFont(value));
	}

	public float FontSize
	{
		get => GetProperty<float>(() => FontSize);
		set => SetProperty(() => FontSize, value);
	}

	public string FontName
	{
		get => GetProperty<string>(() => FontName);
		set => SetProperty(() => FontName, value);
	}

	public FontStyle FontStyle
	{
		get => GetProperty<FontStyle>(() => FontStyle);
		set => SetProperty(() => FontStyle, value);
	}

	public FontWeight FontWeight
	{
		get => GetProperty<FontWeight>(() => FontWeight);
		set =>SetProperty(() => FontWeight, value);
	}

	public bool Underline
	{
		get => GetProperty<bool>(() => Underline);
		// UpdateCollection ignores its argument and rebuilds from both flags, so toggling one
		// decoration keeps the other.
		set => SetProperty(() => Underline, value, () => UpdateCollection(value));
	}

	public bool Strikeout
	{
		get => GetProperty<bool>(() => Strikeout);
		set => SetProperty(() => Strikeout, value, () => UpdateCollection(value));
	}
	public TextDecorationCollection TextDecorationsSource
	{
		get => GetProperty<TextDecorationCollection>(() => TextDecorationsSource);
		set => SetProperty(() => TextDecorationsSource, value);
	}

	public IEnumerable<object> SampleTextsSource
	{
		get => GetProperty<IEnumerable<object>>(() => SampleTextsSource);
		set => SetProperty(() => SampleTextsSource, value);
	}

	public IEnumerable<TextStyleViewModel> FontStylesSource
	{
		get => GetProperty<IEnumerable<TextStyleViewModel>>(() => FontStylesSource);
		set => SetProperty(() => FontStylesSource, value);
	}

	public IEnumerable<string> FontNamesSource
	{
		get => GetProperty<IEnumerable<string>>(() => FontNamesSource);
		set => SetProperty(() => FontNamesSource, value);
	}

	public TextStyleViewModel SelectedFontStyle
	{
		get => GetProperty<TextStyleViewModel>(() => SelectedFontStyle);
		set => SetProperty(() => SelectedFontStyle, value, () => FontStyleChanged(value));
	}

	/// <summary>
	/// Flags are combined from Regular, e.g. Bold weight, Italic style and Underline give
	/// Underline|Italic|Bold; only FontWeights.Bold adds Bold, so a weight such as SemiBold comes
	/// out regular.
	/// </summary>
	public Font ToDrawingFont()
	{
		var style = System.Drawing.FontStyle.Regular;
		if (Strikeout) style |= System.Drawing.FontStyle.Strikeout;
		if (Underline) style |= System.Drawing.FontStyle.Underline;
		if (FontStyle == FontStyles.Italic) style |= System.Drawing.FontStyle.Italic;
		if (FontWeight == FontWeights.Bold) style |= System.Drawing.FontStyle.Bold;

		return new Font(new FontFamily(FontName), FontSize, style);
	}
	
	private void UpdateCollection(bool value) => TextDecorationsSource = GenerateTextDecorations();
	
	private System.Windows.TextDecorationCollection GenerateTextDecorations()
	{
		var collection = new System.Windows.TextDecorationCollection();
		if (Strikeout) collection.AddRange(System.Windows.TextDecorations.Strikethrough);
		if (Underline) collection.AddRange(System.Windows.TextDecorations.Underline);
		return collection;
	}

	private void FontStyleChanged(TextStyleViewModel value)
	{
		// A null selection resets both weight and style to Normal.
		FontWeight = value?.FontWeight ?? FontWeights.Normal;
		FontStyle = value?.FontStyle ?? FontStyles.Normal;
	}

	private void FromFont(Font value)
	{
		FontSize = value.Size;
		FontName = value.Name;
		FontStyle = value.Italic ? FontStyles.Italic : FontStyles.Normal;
		FontWeight = value.Bold ? FontWeights.Bold : FontWeights.Normal;
		// These go through SetProperty with no callback so UpdateCollection does not run per flag;
		// the collection is rebuilt once on the next line instead.
		SetProperty(() => Underline, value.Underline);
		SetProperty(() => Strikeout, value.Strikeout);
		TextDecorationsSource = GenerateTextDecorations();
		// Runs after weight and style are set, and FromFont only produces Normal or Bold with
		// Normal or Italic, so one of the four entries matches, e.g. a bold upright font selects
		// the Bold entry; FontStyleChanged then writes the same values back.
		SelectedFontStyle = FontStylesSource.FirstOrDefault(f => f.FontWeight == FontWeight && f.FontStyle == FontStyle);
	}

	private IEnumerable<object> SampleTexts
	{
		get
		{
			// Each pair holds a localized title and the sample string it shows.
			yield return new TitledPair<string, string>(BRARIVIA.Localization.Strings.FontCyrilic, "Пример текста");
			yield return new TitledPair<string, string>(BRARIVIA.Localization.Strings.FontEnglish, "Text sample");
		}
	} 

	private IEnumerable<TextStyleViewModel> Styles
	{
		get
		{
			// Entries cover every combination of Normal or Bold weight with Normal or Italic
			// style.
			yield return new TextStyleViewModel { FontWeight = FontWeights.Normal, FontStyle = FontStyles.Normal, Title = BRARIVIA.Localization.Strings.FontNormal};
			yield return new TextStyleViewModel { FontWeight = FontWeights.Bold, FontStyle = FontStyles.Normal, Title = BRARIVIA.Localization.Strings.FontBold};
			yield return new TextStyleViewModel { FontWeight = FontWeights.Normal, FontStyle = FontStyles.Italic, Title = BRARIVIA.Localization.Strings.FontItalic};
			yield return new TextStyleViewModel { FontWeight = FontWeights.Bold, FontStyle = FontStyles.Italic, Title = BRARIVIA.Localization.Strings.FontBoldItalic};
		}
	}
	
	private IEnumerable<string> GetFontsList() => DevExpress.Office.Internal.FontManager.GetLocalizedFontNames();
}
