// Stand-in for DevExpress.Xpf.Core theming and message box (DevExpress WPF): themes by name, the application theme and
// its change event, theme palettes, SVG palettes (the stand-in loads the image at the URI as a bitmap and does not
// render SVG), compatibility switches, and a message box shown through WPF's.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevExpress.Xpf.Core
{
    public class Theme
    {
        private static readonly List<Theme> registered = new List<Theme>();

        public Theme(string name)
        {
            Name = name;
        }

        public static Theme VS2017Dark { get; } = new Theme("VS2017Dark");

        public static Theme VS2017Light { get; } = new Theme("VS2017Light");

        /// <summary>
        /// Starts empty and holds only themes passed to RegisterTheme, so VS2017Dark and
        /// VS2017Light are not listed; DevExpress lists its predefined themes here too.
        /// </summary>
        public static IReadOnlyList<Theme> Themes => registered;

        public string Name { get; }

        public Theme BaseTheme { get; private set; }

        public ThemePalette Palette { get; private set; }

        public static Theme CreateTheme(ThemePalette palette, Theme baseTheme, string name = null, string fullName = null, string category = null, Uri smallGlyph = null, Uri largeGlyph = null, Uri svgGlyph = null)
        {
            return new Theme(name ?? $"{baseTheme?.Name}{(palette?.Name == null ? string.Empty : ";" + palette.Name)}")
            {
                BaseTheme = baseTheme,
                Palette = palette,
            };
        }

        public static void RegisterTheme(Theme theme)
        {
            registered.RemoveAll(t => t.Name == theme.Name);
            registered.Add(theme);
        }

        public override string ToString() => Name;
    }

    public class ThemePalette
    {
        public ThemePalette()
        {
        }

        public ThemePalette(string name)
        {
            Name = name;
        }

        public string Name { get; protected set; }
    }

    public class ThemeChangedRoutedEventArgs : RoutedEventArgs
    {
        public ThemeChangedRoutedEventArgs(string themeName)
        {
            ThemeName = themeName;
        }

        public string ThemeName { get; }
    }

    public delegate void ThemeChangedRoutedEventHandler(DependencyObject sender, ThemeChangedRoutedEventArgs e);

    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.RegisterAttached(
            "ThemeName", typeof(string), typeof(ThemeManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static event ThemeChangedRoutedEventHandler ApplicationThemeChanged;

        public static bool EnableDefaultThemeLoading { get; set; } = true;

        public static string ActualApplicationThemeName => ApplicationThemeHelper.ApplicationThemeName;

        public static string GetThemeName(DependencyObject d) => (string)d.GetValue(ThemeNameProperty);

        public static void SetThemeName(DependencyObject d, string value) => d.SetValue(ThemeNameProperty, value);

        internal static void OnApplicationThemeChanged(string themeName)
        {
            ApplicationThemeChanged?.Invoke(null, new ThemeChangedRoutedEventArgs(themeName));
        }
    }

    public static class ApplicationThemeHelper
    {
        private static string applicationThemeName;

        public static string ApplicationThemeName
        {
            get => applicationThemeName;
            set
            {
                string name = ConvertApplicationThemeName(value);
                if (applicationThemeName == name)
                    return;
                applicationThemeName = name;
                ThemeManager.OnApplicationThemeChanged(name);
            }
        }

        public static string ConvertApplicationThemeName(string themeName)
        {
            return string.IsNullOrWhiteSpace(themeName) ? null : themeName.Trim();
        }
    }

    public static class CompatibilitySettings
    {
        public static bool UseLightweightBarItems { get; set; } = true;
    }

    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }

        public static MessageBoxResult Show(FrameworkElement owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            Window window = owner as Window ?? (owner == null ? null : Window.GetWindow(owner));
            return window == null
                ? MessageBox.Show(messageBoxText, caption, button, icon, defaultResult)
                : MessageBox.Show(window, messageBoxText, caption, button, icon, defaultResult);
        }
    }
}

namespace DevExpress.Xpf.Core.Native
{
    public class WpfSvgPalette : Dictionary<string, Brush>
    {
    }

    public static class WpfSvgRenderer
    {
        /// <summary>
        /// The palette, state, isDarkTheme and usePalette arguments are ignored, so the image is
        /// never recoloured, whereas DevExpress's renderer uses them to apply theme colours to SVG
        /// images.
        /// </summary>
        public static ImageSource CreateImageSource(Uri uri, Uri baseUri, Size? size, WpfSvgPalette palette, string state, bool? isDarkTheme, bool usePalette, bool freeze)
        {
            Uri absolute = baseUri != null && !uri.IsAbsoluteUri ? new Uri(baseUri, uri) : uri;
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = absolute;
            if (size.HasValue)
            {
                image.DecodePixelWidth = (int)size.Value.Width;
                image.DecodePixelHeight = (int)size.Value.Height;
            }
            image.EndInit();
            if (freeze && image.CanFreeze)
                image.Freeze();
            return image;
        }
    }
}
