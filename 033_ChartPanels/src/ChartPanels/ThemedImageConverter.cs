/*
 * Maps a string key to an SVG image stored in the resources of the assembly that holds
 * PlatformApplication. Six fixed keys each choose an image name, one of them with a two-color
 * palette; any other key or a non-string value gives null. The palette and dark-theme flags are
 * read on each conversion, so changing them affects only conversions that run afterwards.
 */
namespace ChartPanels
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Core.Native;

    internal sealed class ThemedImageConverter : IValueConverter
    {
        private bool _useCustomPalette;
        private bool _isDarkThemeActive;
        /// <summary>
        /// The base URI is built once per converter. Uri(Uri, string) resolves each image name
        /// against it by standard relative rules, so its last path segment is kept only if it ends
        /// with a slash.
        /// </summary>
        private readonly Uri _baseUri = new Uri(string.Concat(EmbeddedStringLoader.Lookup(1805328869), typeof(PlatformApplication).Assembly.GetName().Name, EmbeddedStringLoader.Lookup(1805328839)));

        public bool UseCustomPalette
        {
            get => _useCustomPalette;
            set => _useCustomPalette = value;
        }

        public bool IsDarkThemeActive()
        {
            return _isDarkThemeActive;
        }

        public void SetDarkThemeActive(bool value)
        {
            _isDarkThemeActive = value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not string key)
                return null;

            if (key == EmbeddedStringLoader.Lookup(1805336461))
                return CreateImage(EmbeddedStringLoader.Lookup(1805328860), null);

            if (key == EmbeddedStringLoader.Lookup(1805336473))
                return CreateImage(EmbeddedStringLoader.Lookup(1805328809), null);

            if (key == EmbeddedStringLoader.Lookup(1805334629))
                return CreateImage(EmbeddedStringLoader.Lookup(1805328826), null);

            if (key == EmbeddedStringLoader.Lookup(1805334641))
                return CreateImage(EmbeddedStringLoader.Lookup(1805328775), null);

            // Only this key gets a palette, which overrides two named colors of the SVG with fixed
            // brushes.
            if (key == EmbeddedStringLoader.Lookup(1805334653))
            {
                var imageName = EmbeddedStringLoader.Lookup(1805328784);
                var palette = new WpfSvgPalette();
                palette.Add(EmbeddedStringLoader.Lookup(1805328797), new SolidColorBrush { Color = Color.FromRgb(255, 222, 0) });
                palette.Add(EmbeddedStringLoader.Lookup(1805329006), new SolidColorBrush { Color = Color.FromRgb(222, 41, 16) });
                return CreateImage(imageName, palette);
            }

            if (key == EmbeddedStringLoader.Lookup(1805334601))
                return CreateImage(EmbeddedStringLoader.Lookup(1805329012), null);

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private ImageSource CreateImage(string name, WpfSvgPalette palette)
        {
            var uri = new Uri(_baseUri, name);
            Uri baseUri = null;
            Size? size = null;
            string state = null;
            // A palette is applied when one is passed or when UseCustomPalette is set; the theme
            // flag is passed as a nullable but always holds a value.
            bool usePalette = palette != null || UseCustomPalette;
            bool? isDarkTheme = IsDarkThemeActive();
            return WpfSvgRenderer.CreateImageSource(uri, baseUri, size, palette, state, isDarkTheme, usePalette, true);
        }
    }
}
