/*
 * Edits news-panel settings. It copies a CommonNewsSettings model into bindable properties and
 * lets the user change the count, the refresh interval and a System.Drawing font. It builds a
 * fresh model from those values on request. The GDI font is the only font value shown for editing,
 * and its setter also fills the hidden WPF family, size, style and weight properties so views can
 * bind to them. OnModelChanged loads a model, and CreateItem reads the current values back out.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Charting;
using Font = System.Drawing.Font;
using FontStyle = System.Windows.FontStyle;

internal sealed class NewsSettingsViewModel : ItemFactoryBase<CommonNewsSettings>
{
    public NewsSettingsViewModel()
    {
        Model = new CommonNewsSettings();
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.NewsMaximumCount),
        Description = nameof(Strings.NewsMaximumCountDescription))]
    [NumericEditor(100, 100_000, DisplayFormat = "n10")]
    public int MaximumCount
    {
        get => GetProperty(() =>MaximumCount);
        set => SetProperty(() => MaximumCount, value);
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.NewsIntervalRefresh),
        Description = nameof(Strings.NewsIntervalRefreshDescription))]
    [Range(typeof(TimeSpan), "00:00:10", "23:59:59")]
    public TimeSpan IntervalRefresh
    {
        get => GetProperty(() =>IntervalRefresh);
        set => SetProperty(() => IntervalRefresh, value);
    }
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MessageFont),
        Description = nameof(Strings.MessageFontDescription))]
    public Font MessageFont
    {
        get => GetProperty(() => MessageFont);
        // SetFont is passed along so the WPF-side font properties are rebuilt from the new font.
        set => SetProperty(() => MessageFont, value, () => SetFont(value));
    }
    
    /// <summary>
    /// Hidden from the property grid; these four properties are derived from MessageFont by SetFont
    /// rather than edited directly.
    /// </summary>
    [Browsable(false)]
    public System.Windows.Media.FontFamily MessageFontFamily
    {
        get => GetProperty(() => MessageFontFamily);
        set => SetProperty(() => MessageFontFamily, value);
    }
    
    [Browsable(false)]
    public double MessageFontSize
    {
        get => GetProperty(() => MessageFontSize);
        set => SetProperty(() => MessageFontSize, value);
    }
    
    [Browsable(false)]
    public FontStyle MessageFontStyle
    {
        get => GetProperty(() => MessageFontStyle);
        set => SetProperty(() => MessageFontStyle, value);
    }
    
    [Browsable(false)]
    public FontWeight MessageFontWeight
    {
        get => GetProperty(() => MessageFontWeight);
        set => SetProperty(() => MessageFontWeight, value);
    }
    
    public override CommonNewsSettings CreateItem()
    {
        var model = new CommonNewsSettings();
        model.MaximumCount = MaximumCount;
        model.IntervalRefresh = IntervalRefresh;
        // Only the GDI font feeds the model; the WPF properties are not read, and the Bold flag
        // travels inside FontStyle.
        model.FontSize = MessageFont.Size;
        model.FontFamily = MessageFont.Name;
        model.FontStyle = MessageFont.Style;
        
        return model;
    }

    protected override void OnModelChanged(CommonNewsSettings model)
    {
        MaximumCount = model.MaximumCount;
        IntervalRefresh = model.IntervalRefresh;
        // Assigning MessageFont goes through its setter, so the WPF font properties follow the
        // loaded model as well.
        MessageFont = new Font(model.FontFamily, model.FontSize, model.FontStyle);
    }

    private void SetFont(Font font)
    {
        MessageFontFamily = new System.Windows.Media.FontFamily(font.FontFamily.Name);
        MessageFontSize = font.Size;
        MessageFontStyle = ConvertFontStyle(font.Style);
        // Example: Bold|Italic has value 3, and 3 & 1 is 1, so the weight is Bold while
        // ConvertFontStyle gives Italic.
        MessageFontWeight = ((int) font.Style & 1) == 1 //Drawing.FontStyle.Bold
            ? FontWeights.Bold
            : FontWeights.Normal;
    }
    
    private FontStyle ConvertFontStyle(System.Drawing.FontStyle fontStyle)
    {
        switch (fontStyle & System.Drawing.FontStyle.Italic)
        {
            // Only the Italic bit is checked, so Italic combined with any other flag, such as Bold,
            // still gives Italic.
            case System.Drawing.FontStyle.Italic:
                return FontStyles.Italic;
            default:
                return FontStyles.Normal;
        }
    }
}
