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
    /// <summary>
    /// Attached behaviour: sets the image's Source on every Loaded and clears it on Unloaded, so a
    /// reused control reloads from its current address each time it appears.
    /// </summary>
    internal sealed class ImageSourceBehavior : Behavior<Image>
    {
        private static readonly HashSet<string> wim = new HashSet<string>(new[]
            {
                EmbeddedStringLoader.Lookup(1805285729),
            });

		private static readonly ConcurrentDictionary<string, string> win = new ConcurrentDictionary<string, string>();

        private static readonly BitmapImage wio = new BitmapImage(new Uri(EmbeddedStringLoader.Lookup(1805328869) + typeof(PlatformApplication).Assembly.GetName().Name + EmbeddedStringLoader.Lookup(1805285671), UriKind.Absolute));

        private static readonly BitmapImage wip = new BitmapImage(new Uri(EmbeddedStringLoader.Lookup(1805328869) + typeof(PlatformApplication).Assembly.GetName().Name + EmbeddedStringLoader.Lookup(1805285645), UriKind.Absolute));

        private static readonly ImageSource wiq = new BitmapImage(new Uri(EmbeddedStringLoader.Lookup(1805328869) + typeof(PlatformApplication).Assembly.GetName().Name + EmbeddedStringLoader.Lookup(1805285880), UriKind.Absolute));

        public static readonly DependencyProperty SourceUriProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805331932), typeof(string), typeof(ImageSourceBehavior), new PropertyMetadata(null));

        public static void SetSource(DependencyObject d, string s) => d.SetValue(SourceUriProperty, s);

		public static string GetSource(DependencyObject d) => (string)d.GetValue(SourceUriProperty);

		protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.Loaded += wit;
            base.AssociatedObject.Unloaded += wis;
        }

		protected override void OnDetaching()
        {
            base.OnDetaching();
            base.AssociatedObject.Loaded -= wit;
            base.AssociatedObject.Unloaded -= wis;
        }

		/// <summary>
		/// Clearing Source on Unloaded releases the bitmap while the control is off screen.
		/// </summary>
		private void wis(object d, RoutedEventArgs s)
        {
            ((Image)d).Source = null;
        }

		private void wit(object d, RoutedEventArgs s)
        {
            var aeh = (Image)d;
            wiv(aeh);
        }

		private ImageSource wiu(string d)
        {
            if (string.IsNullOrEmpty(d)) return wiq;

            var ael = new BitmapImage(new Uri(d, UriKind.Absolute));
            // With CacheOption None the bitmap is decoded on demand from the address rather than
            // read fully at creation.
            ael.CacheOption = BitmapCacheOption.None;
            return ael;
        }

        private async Task wiv(Image d)
        {
            try
            {
				// The placeholder is set first and stays visible while the download is awaited;
				// the later assignments replace it.
				d.Source = wip;

				string url = GetSource(d);
				// Only addresses whose ending is in the static set take the download path; a null
				// or empty address always goes the direct way and shows the empty image.
				bool isGif = !string.IsNullOrEmpty(url) && wim.Contains(url.GetLastStringAfter(EmbeddedStringLoader.Lookup(1805285844)));

				if (!isGif)
				{
					d.Source = wiu(url);
					return;
				}

				// Cache is per address and static, so a downloaded animated image is fetched once
				// per process; concurrent loads of the same address may each download before
				// either stores its result.
				if (!win.TryGetValue(url, out string finalUrl))
				{
					finalUrl = await wiw(url);
					if (finalUrl == null)
					{
						d.Source = wio;
						return;
					}

					// A failed download is never cached, so the next load of that address tries
					// again.
					win[url] = finalUrl;
				}

				d.Source = wiu(finalUrl);
			}
			catch (Exception aef)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805285832), aef, false);
                d.Source = wio;
            }
        }

		private async Task<string> wiw(string d)
        {
            try
            {
                using var aeh = new WebClient();
                string aei = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
                await aeh.DownloadFileTaskAsync(d, aei);
                return aei;
            }
            catch (Exception aej)
            {
                // Download errors are logged here and turned into null, which the caller shows as
                // the error image.
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805285513), aej, true);
                return null;
            }
        }
    }
}
