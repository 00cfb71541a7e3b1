/*
 * Holds small WPF helpers for the chart panels: shared routed commands for the add, settings and
 * remove menu actions, two one-way value converters, a border that carries a spacing length, a
 * resizable popup container, and the theme catalogue. ThemeNames keeps the current default theme
 * in a static field and lists three published theme names. It maps alias names onto those three
 * names and registers DevExpress themes, each built from a base theme plus a custom palette.
 */
namespace ChartPanels
{
    using System;
    using System.Windows.Media.Imaging;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;
    
    /// <summary>
    /// Each command is created once in a static field, and its property returns that same instance.
    /// XAML command references and CommandBindings therefore match by reference.
    /// </summary>
    public static class PanelCommands
    {
        
        private static readonly System.Windows.Input.RoutedCommand addCommand = new System.Windows.Input.RoutedCommand("AddMenu", typeof(PanelCommands));
        
        private static readonly System.Windows.Input.RoutedCommand settingsCommand = new System.Windows.Input.RoutedCommand("SettingsMenu", typeof(PanelCommands));
        
        private static readonly System.Windows.Input.RoutedCommand removeCommand = new System.Windows.Input.RoutedCommand("RemoveMenu", typeof(PanelCommands));
        
        public static System.Windows.Input.RoutedCommand AddCommand => addCommand;

        public static System.Windows.Input.RoutedCommand SettingsCommand => settingsCommand;

        public static System.Windows.Input.RoutedCommand RemoveCommand => removeCommand;
    }
    
    public sealed class PriceIntervalConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Any value that is not an AllPriceIntervals, null included, yields an empty string
        /// instead of a label.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BRARIVIA.Core.Candles.AllPriceIntervals info;
            if (value is BRARIVIA.Core.Candles.AllPriceIntervals)
            {
                BRARIVIA.Core.Candles.AllPriceIntervals interval = (BRARIVIA.Core.Candles.AllPriceIntervals)value;
                info = interval;
            }
            else
            {
                return string.Empty;
            }
            return ChartExtensions.ToIntervalLabel(info);
        }
        
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way, so two-way bindings through it fail on write-back.
            throw new System.NotSupportedException();
        }
    }
    
    public sealed partial class SpacingBorder : System.Windows.Controls.Border
    {
        
        public SpacingBorder()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Spacing Dependency Property
        /// </summary>
        public static readonly System.Windows.DependencyProperty SpacingProperty = System.Windows.DependencyProperty.Register("Spacing", typeof(System.Windows.GridLength), typeof(SpacingBorder), new System.Windows.PropertyMetadata(default(System.Windows.GridLength)));
        
        /// <summary>
        /// Gets or sets the Spacing property.
        /// </summary>
        public System.Windows.GridLength Spacing
        {
            get
            {
                return ((System.Windows.GridLength)(this.GetValue(SpacingBorder.SpacingProperty)));
            }
            set
            {
                this.SetValue(SpacingBorder.SpacingProperty, value);
            }
        }
    }

    internal sealed class MediaToDrawingColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The "as" cast to a nullable Color turns null or any non-Color input into null. That
            // null is returned unchanged instead of throwing.
            System.Windows.Media.Color? color = value as System.Windows.Media.Color?;
            // A media Color is converted through the To() extension and boxed as a nullable
            // drawing Color.
            System.Drawing.Color? result = color.HasValue ? new System.Drawing.Color?(color.GetValueOrDefault().To()) : default(System.Drawing.Color?);
            return result;
        }
        
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way only.
            throw new System.NotSupportedException();
        }
    }
    
    internal sealed class ThemePopupContainer : DevExpress.Xpf.Bars.PopupControlContainer
    {
        protected override object CreatePopupContent()
        {
            // The resizable container receives this control as its owner and wraps the same
            // Content object.
            ResizablePopupContainer popupContainer = new ResizablePopupContainer(this);
            popupContainer.Content = this.Content;
            // The new container is stored in base.Container before it is returned, so the base
            // class and the popup refer to one instance.
            base.Container = popupContainer;
            DevExpress.Xpf.Bars.PopupContainer container = base.Container;
            return container;
        }
    }
    
    public static class ThemeNames
    {
        
        public const string DarkPaletteName = "DarkPaletteVS2017Dark";
        
        public const string RenvaTiaPaletteName = "RenvaTiaPaletteVS2017Dark";
        
        public const string LightPaletteName = "LightPaletteVS2017Light";
        
        /// <summary>
        /// The initial default is the same looked-up name that GetThemeNames yields first.
        /// </summary>
        private static string currentTheme = EmbeddedStringLoader.Lookup(1805333849);
        
        /// <summary>
        /// Возвращает тему по умолчанию.
        /// </summary>
        public static string GetCurrentTheme()
        {
            return ThemeNames.currentTheme;
        }
        
        /// <summary>
        /// Задает новую тему по умолчанию.
        /// </summary>
        public static void SetCurrentTheme(string theme)
        {
            // The value is stored as given, without a check against GetThemeNames. The fallback in
            // NormalizeTheme therefore returns whatever was last set here.
            ThemeNames.currentTheme = theme;
        }
        
        /// <summary>
        /// Возвращает перечисление всех тем.
        /// </summary>
        public static global::System.Collections.Generic.IEnumerable<string> GetThemeNames()
        {
            // The three names are looked up on each enumeration, not cached, so each Contains
            // check in NormalizeTheme runs the lookups again.
            yield return EmbeddedStringLoader.Lookup(1805333849);
            yield return EmbeddedStringLoader.Lookup(1805331674);
            yield return EmbeddedStringLoader.Lookup(1805331636);
        }
        
        /// <summary>
        /// Регистрирует все опубликованные темы.
        /// </summary>
        public static void RegisterThemes()
        {
            // Dark and RenvaTia both build on VS2017Dark, each with its own palette, so two
            // registered themes share one base theme.
            ThemeNames.RegisterTheme(DevExpress.Xpf.Core.Theme.VS2017Dark, new DarkThemePalette());
            // Light uses its own base theme and palette.
            ThemeNames.RegisterTheme(DevExpress.Xpf.Core.Theme.VS2017Light, new LightThemePalette());
            ThemeNames.RegisterTheme(DevExpress.Xpf.Core.Theme.VS2017Dark, new RenvaTiaThemePalette());
        }
        
        /// <summary>
        /// Возвращает запрошенную тему, проверяя на существование. Если тема не найдена, возвращает тему по умолчанию.
        /// </summary>
        public static string NormalizeTheme(this string theme)
        {
            // Null, empty or whitespace input falls back to the current default theme.
            if (Utils.Common.StringExtensions.IsNullOrWhiteSpace(theme))
            {
                return ThemeNames.GetCurrentTheme();
            }
            string normalized;
            // Four alias names are mapped onto two of the published names, two aliases for each.
            // The third published name is reached only when it is passed in directly.
            if (theme == EmbeddedStringLoader.Lookup(1805331610))
            {
                normalized = EmbeddedStringLoader.Lookup(1805333849);
            }
            else if (theme == EmbeddedStringLoader.Lookup(1805331809))
            {
                normalized = EmbeddedStringLoader.Lookup(1805331674);
            }
            else if (theme == EmbeddedStringLoader.Lookup(1805331821))
            {
                normalized = EmbeddedStringLoader.Lookup(1805333849);
            }
            else if (theme == EmbeddedStringLoader.Lookup(1805331778))
            {
                normalized = EmbeddedStringLoader.Lookup(1805331674);
            }
            else
            {
                normalized = theme;
            }
            theme = normalized;
            // Any name outside the three published names, including an unknown alias, falls back
            // to the current default theme. The result is therefore either a published name or the
            // current default.
            if (!ThemeNames.GetThemeNames().Contains(theme))
            {
                return ThemeNames.GetCurrentTheme();
            }
            return theme;
        }
        
        public static void RegisterTheme(DevExpress.Xpf.Core.Theme theme, DevExpress.Xpf.Core.ThemePalette themePalette)
        {
            // CreateTheme combines the palette with the base theme, and all its remaining optional
            // arguments are passed as null. The resulting theme is then registered globally with
            // DevExpress.
            DevExpress.Xpf.Core.Theme.RegisterTheme(DevExpress.Xpf.Core.Theme.CreateTheme(themePalette, theme, null, null, null, null, null, null));
        }
    }
    
    internal sealed partial class SummaryGridView : System.Windows.Controls.UserControl
    {
        
        public SummaryGridView()
        {
            this.InitializeComponent();
        }
    }
}
