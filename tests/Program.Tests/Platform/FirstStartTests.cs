using System;
using System.IO;
using System.Threading.Tasks;
using BRARIVIA.Platform.Providers.Interfaces;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Xunit;

namespace Program.Tests.Platform
{
    // The start as PlatformApplication takes its first steps, with the program's config and %APPDATA% in a
    // folder of the test's: the settings folder it checks (LoadPlatformSettings), then the workspace list the
    // sign-in window shows (InitializeWorkspaceProvider, AuthorizationViewModel), and the trading session's
    // start the sign-in runs (TradingSession.StartAsync).
    public class FirstStartTests : IDisposable
    {
        /// <summary>
        /// APPDATA is process-wide. It is saved here and restored in Dispose so that later tests
        /// see the real value.
        /// </summary>
        private readonly string appData = Environment.GetEnvironmentVariable("APPDATA");
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("APPDATA", this.appData);
            Directory.Delete(this.folder, true);
        }

        private DockingWorkspaceProvider Start(out string settingsPath)
        {
            // The program's paths derive from APPDATA, so pointing it at the test folder keeps
            // every file inside that folder.
            Environment.SetEnvironmentVariable("APPDATA", this.folder + Path.DirectorySeparatorChar);
            var paths = new PlatformPathProvider(new HostAppConfig());
            settingsPath = PlatformPathExtensions.GetRootSettingsPath(paths);
            var settingsGroup = new SettingsGroup(new FileSettingsStorage(settingsPath, EmbeddedStringLoader.Lookup(1805333972)), new NewtonsoftJsonSerializer { IncludeTypeName = true });
            var workspaceSettings = settingsGroup.GetSubGroup(PlatformPathExtensions.GetQuinaryPlatformPath(paths, false), EmbeddedStringLoader.Lookup(1805334398));
            // 014's layout-document parser, the type the provider takes
            var create = typeof(DockingWorkspaceProvider).GetConstructors()[0];
            var parser = Activator.CreateInstance(create.GetParameters()[2].ParameterType.Assembly.GetType("BRARIVIA.Docking.DXSerialization.XtraDocumentParser"));
            return (DockingWorkspaceProvider)create.Invoke(new[] { paths, workspaceSettings, parser, null });
        }

        [Fact]
        public void A_first_start_finds_its_settings_folder_and_lists_no_workspace()
        {
            var provider = Start(out var settingsPath);

            Assert.True(Directory.Exists(settingsPath));
            Assert.Empty(provider.GetNames());
        }

        [Fact]
        public void A_workspace_of_an_older_install_is_moved_into_the_workspaces_folder_and_listed_and_found_by_its_name()
        {
            var provider = Start(out var settingsPath);
            var older = Directory.CreateDirectory(Path.Combine(settingsPath, "Oanda", "Workspaces")).FullName;
            File.WriteAllText(Path.Combine(older, "Night ES-NQ" + EmbeddedStringLoader.Lookup(1805334398)), "{}");

            // The workspace is listed by its file name without the extension.
            Assert.Equal(new[] { "Night ES-NQ" }, provider.GetNames());
            Assert.True(provider.Exists("Night ES-NQ"));
        }

        [Fact]
        public async Task A_start_in_a_folder_without_the_colour_schemes_runs_and_leaves_their_copy_to_a_later_start()
        {
            Environment.SetEnvironmentVariable("APPDATA", this.folder + Path.DirectorySeparatorChar);
            var paths = new PlatformPathProvider(new HostAppConfig());

            await new TradingSession(null, new TimeAndSalesSetup(null, paths), paths).StartAsync();

            // The start completes even without the colour schemes, and it does not create their
            // folder.
            Assert.False(Directory.Exists(PlatformPathExtensions.GetNamedRootPath(paths, "Light")));
        }
    }
}
