/*
 * Attached behavior that gives a WPF Image its picture from an attached string property each time
 * the Image raises Loaded, and clears it on Unloaded. A loading placeholder is shown first. URLs
 * whose suffix is in the set are downloaded to a temporary file, and the local path is reused
 * through a static cache shared by all instances. Other URLs are bound directly, empty values get
 * the empty image, and failures are logged and show the error image.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Mvvm.UI.Interactivity;
using Utils.Common.Logging;
using Image = System.Windows.Controls.Image;

namespace ChartPanels
{
    internal sealed class ImageSourceBehavior : Behavior<Image>
    {
        /// <summary>
        /// Matched against the text after the last separator in the URL; a match sends the URL
        /// through the download path.
        /// </summary>
        private static readonly HashSet<string> _gifExtensions = new HashSet<string>(new[]
            {
                EmbeddedStringLoader.Lookup(1805285729),
            });

		/// <summary>
		/// Maps a source URL to its local temp file path; only successful downloads are stored, so
		/// later loads of that URL skip the network.
		/// </summary>
		private static readonly ConcurrentDictionary<string, string> _downloadedFiles = new ConcurrentDictionary<string, string>();

        private static readonly BitmapImage _errorImage = new BitmapImage(new Uri(EmbeddedStringLoader.Lookup(1805328869) + typeof(PlatformApplication).Assembly.GetName().Name + EmbeddedStringLoader.Lookup(1805285671), UriKind.Absolute));

        private static readonly BitmapImage _loadingImage = new BitmapImage(new Uri(EmbeddedStringLoader.Lookup(1805328869) + typeof(PlatformApplication).Assembly.GetName().Name + EmbeddedStringLoader.Lookup(1805285645), UriKind.Absolute));

        private static readonly ImageSource _emptyImage = new BitmapImage(new Uri(EmbeddedStringLoader.Lookup(1805328869) + typeof(PlatformApplication).Assembly.GetName().Name + EmbeddedStringLoader.Lookup(1805285880), UriKind.Absolute));

        /// <summary>
        /// Has no change callback, so the value is only read when Loaded fires; changing it
        /// afterwards does nothing until the next load.
        /// </summary>
        public static readonly DependencyProperty SourceUriProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805331932), typeof(string), typeof(ImageSourceBehavior), new PropertyMetadata(null));

        public static void SetSource(DependencyObject d, string s) => d.SetValue(SourceUriProperty, s);

		public static string GetSource(DependencyObject d) => (string)d.GetValue(SourceUriProperty);

		protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.Loaded += OnImageLoaded;
            base.AssociatedObject.Unloaded += OnImageUnloaded;
        }

		protected override void OnDetaching()
        {
            base.OnDetaching();
            base.AssociatedObject.Loaded -= OnImageLoaded;
            base.AssociatedObject.Unloaded -= OnImageUnloaded;
        }

		/// <summary>
		/// Dropping the Source on unload lets a later Loaded run the whole load again.
		/// </summary>
		private void OnImageUnloaded(object sender, RoutedEventArgs e)
        {
            ((Image)sender).Source = null;
        }

		private void OnImageLoaded(object sender, RoutedEventArgs e)
        {
            var image = (Image)sender;
            // Not awaited: the handler returns while loading continues, and LoadSourceAsync
            // catches its own exceptions.
            LoadSourceAsync(image);
        }

		private ImageSource CreateImageSource(string uri)
        {
            // Null or empty values get a placeholder instead of throwing from the Uri constructor.
            if (string.IsNullOrEmpty(uri)) return _emptyImage;

            var bitmap = new BitmapImage(new Uri(uri, UriKind.Absolute));
            bitmap.CacheOption = BitmapCacheOption.None;
            return bitmap;
        }

        private async Task LoadSourceAsync(Image image)
        {
            try
            {
				// The placeholder stays up only while a download is awaited; the direct path
				// replaces it at once.
				image.Source = _loadingImage;

				string url = GetSource(image);
				// A null or empty URL never counts as a match.
				bool isGif = !string.IsNullOrEmpty(url) && _gifExtensions.Contains(url.GetLastStringAfter(EmbeddedStringLoader.Lookup(1805285844)));

				if (!isGif)
				{
					image.Source = CreateImageSource(url);
					return;
				}

				if (!_downloadedFiles.TryGetValue(url, out string finalUrl))
				{
					finalUrl = await DownloadToTempFileAsync(url);
					// Null means the download failed and was already logged.
					if (finalUrl == null)
					{
						image.Source = _errorImage;
						return;
					}

					// Failed URLs are not stored here, so they are retried on the next load.
					_downloadedFiles[url] = finalUrl;
				}

				image.Source = CreateImageSource(finalUrl);
			}
			catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805285832), ex, false);
                image.Source = _errorImage;
            }
        }

		private async Task<string> DownloadToTempFileAsync(string url)
        {
            try
            {
                using var client = new WebClient();
                // GetTempFileName returns a full path to a new empty file, so Combine returns that
                // path unchanged.
                string tempFile = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
                // Writes over the empty file created above.
                await client.DownloadFileTaskAsync(url, tempFile);
                return tempFile;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805285513), ex, true);
                // Returning null rather than throwing lets the caller show the error image.
                return null;
            }
        }
    }
}
