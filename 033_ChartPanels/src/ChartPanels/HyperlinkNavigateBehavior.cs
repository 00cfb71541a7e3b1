/*
 * Attached to a Hyperlink, this behavior opens the link's target through the operating system
 * shell when the hyperlink asks to navigate. Failures to start the process are logged instead of
 * thrown.
 */
namespace ChartPanels
{
    using DevExpress.Mvvm.UI.Interactivity;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using Utils.Common.Logging;

    internal sealed class HyperlinkNavigateBehavior :
            Behavior<Hyperlink>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.RequestNavigate += this.OnRequestNavigate;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removes the handler added in OnAttached, so a detached hyperlink no longer launches
            // anything.
            this.AssociatedObject.RequestNavigate -= this.OnRequestNavigate;
        }

        private void OnRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Exception caught = null;
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.ToString())
                {
                    UseShellExecute = true,
                    Verb = EmbeddedStringLoader.Lookup(1805332251),
                });
            }
            catch (Exception ee)
            {
                caught = ee;
                // The exception is logged together with the URI and is not rethrown, so a failed
                // launch never escapes the event handler.
                this.LogError($"{EmbeddedStringLoader.Lookup(1805332454)}{e.Uri}{EmbeddedStringLoader.Lookup(1805332466)}", caught, true);
            }
        }
    }
}
