using System;
using System.IO;
using BRARIVIA.Platform.Providers.Interfaces;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Xunit;

namespace Program.Tests.Platform
{
    // The start on a clean machine, as PlatformApplication takes its first steps: the settings folder
    // it checks (LoadPlatformSettings), then the workspace list the sign-in window shows
    // (InitializeWorkspaceProvider, AuthorizationViewModel). Without a config the folders lie under
    // the current folder.
    public class FirstStartTests
    {
        [Fact]
        public void A_first_start_finds_its_settings_folder_and_lists_no_workspace()
        {
            var current = Environment.CurrentDirectory;
            var folder = Directory.CreateTempSubdirectory().FullName;
            Environment.CurrentDirectory = folder;
            try
            {
                var paths = new PlatformPathProvider(new HostAppConfig());
                var settingsPath = PlatformPathExtensions.GetRootSettingsPath(paths);
                Assert.True(Directory.Exists(settingsPath));

                var settingsGroup = new SettingsGroup(new FileSettingsStorage(settingsPath, EmbeddedStringLoader.Lookup(1805333972)), new NewtonsoftJsonSerializer { IncludeTypeName = true });
                var workspaceSettings = settingsGroup.GetSubGroup(PlatformPathExtensions.GetQuinaryPlatformPath(paths, false), EmbeddedStringLoader.Lookup(1805334398));
                // 014's layout-document parser, the type the provider takes
                var create = typeof(DockingWorkspaceProvider).GetConstructors()[0];
                var parser = Activator.CreateInstance(create.GetParameters()[2].ParameterType.Assembly.GetType("BRARIVIA.Docking.DXSerialization.XtraDocumentParser"));
                var provider = (DockingWorkspaceProvider)create.Invoke(new[] { paths, workspaceSettings, parser, null });

                Assert.Empty(provider.GetNames());
            }
            finally
            {
                Environment.CurrentDirectory = current;
                Directory.Delete(folder, true);
            }
        }
    }
}
