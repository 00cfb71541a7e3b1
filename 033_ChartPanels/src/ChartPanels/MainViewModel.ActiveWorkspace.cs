/*
 * Gates workspace activation behind an asynchronous panel check, switches the application theme
 * while all panels are temporarily shown, and forwards panel activation events to every panel data
 * context that listens for them. A null workspace skips the check; otherwise activation happens
 * only when validation returns true.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common.Logging;

namespace ChartPanels
{
    internal sealed partial class MainViewModel : DockingViewModelBase<PlatformSettings>, IPOCOViewModel
    {
        protected override async void OnSetActiveWorkspace(SetActiveWorkspaceMessage message)
        {
            var context = new WorkspaceContext();
            context.Owner = this;
            context.Settings = message.Workspace;

            if (context.Settings == null || await InstrumentExtensions2.ValidateWorkspacePanelsAsync(context.Settings, contractResolver, context.ApplyNamedSetting))
            {
                base.OnSetActiveWorkspace(message);
            }
        }

        public async Task ChangeTheme(string theme)
        {
            LoggerHelper.LogInfo(this, "Changing theme to '{themeName}'", theme);

            var dispatcher = GetService<IDispatcherService>();
            // The returned handle keeps all panels shown until it is disposed, which happens only
            // after the theme has been set.
            var disposable = ActiveWorkspace.ShowAllPanels();

            if (dispatcher != null)
            {
                await dispatcher.BeginInvoke(() => ApplicationThemeName = theme);
                await dispatcher.BeginInvoke(() => disposable.Dispose());
            }
            else
            {
                // Without a dispatcher the same two steps run synchronously, and the early return
                // skips the closing log entry.
                ApplicationThemeName = theme;
                disposable.Dispose();
                return;
            }

            LoggerHelper.LogInfo(this, "Theme changed to '{themeName}'", theme);
        }

        private void ActivePanelsOnAfterActivated(object sender, EventArgs e)
        {
            try
            {
                // Listeners are copied to an array first. A null workspace or panel source gives
                // an empty array, so only the license object is then notified.
                var listeners = ActiveWorkspace?.ActualPanelsSource?.Select(DelegateCache.Instance.GetPanelDataContextObject).OfType<IEventListener>().ToArray() ?? Array.Empty<IEventListener>();

                foreach (var p in listeners)
                {
                    try
                    {
                        p.OnEventRaised(sender, e);
                        // Pumps pending dispatcher work after each listener. The inner catch lets
                        // a failing listener log its error without stopping the rest.
                        DevExpress.Xpf.Core.DispatcherHelper.DoEvents(System.Windows.Threading.DispatcherPriority.Normal, 1);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.LogError(this, "Error during OnActivated", ex, true);
                    }
                }

                LicenseInformation.OnEventRaised(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, "Error while notifying panels", ex, true);
            }
        }
    }
}
