/*
 * Handles hyperlink clicks. A link with the custom scheme has its host resolved to a platform
 * folder, which is then opened. Any other link is opened directly as a URL. Any exception during
 * navigation is logged, not rethrown.
 */
namespace ChartPanels
{
    using System;
    using System.Windows.Navigation;
    using BRARIVIA.Docking.Extensions;
    using BRARIVIA.Docking.Providers;
    using BRARIVIA.Platform.Providers.Interfaces;
    using Utils.Common.Logging;
    
    
    internal sealed partial class HyperlinkPanel : System.Windows.Controls.UserControl
    {
        public HyperlinkPanel()
        {
            this.InitializeComponent();
        }
        
        private void OpenPlatformFolder(System.Uri uri)
        {
            PathProvider pathProvider = this.Resolve<PathProvider>();
            // The host part of the link must name a PlatformPaths member, matched without regard
            // to case. A host that names no member is ignored and nothing opens.
            if (!Enum.TryParse<PlatformPaths>(uri.Host, true, out var path))
            {
                return;
            }
            // The provider is cast to the app-data path interface to turn the enum value into a
            // folder path.
            NetworkHelper.OpenLink(((IAppDataPathProvider<PlatformPaths>)pathProvider).GetPath(path, true), true);
        }
        
        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                if (e.Uri.Scheme == "BRARIVIA")
                {
                    this.OpenPlatformFolder(e.Uri);
                    return;
                }
                NetworkHelper.OpenLink(e.Uri.ToString(), true);
            }
            catch (Exception ex)
            {
                this.LogError("Failed to navigate issue site", ex, true);
            }
        }
    }
}
