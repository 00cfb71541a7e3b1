using System;
using System.IO;
using BRARIVIA.Platform.Settings.Common;
using Newtonsoft.Json;
using Utils.Common;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Xunit;

namespace Program.Tests.Platform;

public class PlatformSettingsTests
{
    // The settings group as PlatformApplication.LoadPlatformSettings builds it at each start, made here as that
    // method makes it: PlatformApplication is a WPF application, which cannot load here.
    private static SettingsGroup Start(string folder) => new SettingsGroup(
        new FileSettingsStorage(folder, EmbeddedStringLoader.Lookup(1805333972)),
        new NewtonsoftJsonSerializer
        {
            IncludeTypeName = true,
            IndentedOutput = true,
            ObjectCreationHandling = ObjectCreationHandling.Auto,
            SerializationBinder = new AssemblyTolerantSerializationBinder(),
            SerializePasswordAsSimpleString = true,
        });

    [Fact]
    public void SettingsSavedFromTheCommonSettingsAreWhatTheNextStartSignsInAndOpensWith()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // MainViewModel.EditCommonSettings saves them under the key the start loads.
            var settings = new PlatformSettings
            {
                Login = "trader", Password = "pa55".ToSecureString(), SelectedServer = "main",
                LoadLastWorkspace = true, ActiveWorkspaceName = "Scalping", SelectedCultureName = "de-DE",
                DatabaseBackupPeriod = TimeSpan.FromDays(3),
            };
            settings.DefaultTemplates["Chart"] = "Night";
            settings.OrderEvents.Add("Filled");
            Start(folder).Save(EmbeddedStringLoader.Lookup(1805333922), settings);

            var loaded = Start(folder).Load<PlatformSettings>(EmbeddedStringLoader.Lookup(1805333922), (DeserializeErrorEventHandler)null, null);

            Assert.Equal(("trader", "pa55", "main"), (loaded.Login, loaded.Password.ToSimpleString(), loaded.SelectedServer));
            Assert.Equal((true, "Scalping", "de-DE"), (loaded.LoadLastWorkspace, loaded.ActiveWorkspaceName, loaded.SelectedCultureName));
            Assert.Equal(TimeSpan.FromDays(3), loaded.DatabaseBackupPeriod);
            Assert.Equal("Night", Assert.Single(loaded.DefaultTemplates).Value);
            Assert.Equal("Filled", Assert.Single(loaded.OrderEvents));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
