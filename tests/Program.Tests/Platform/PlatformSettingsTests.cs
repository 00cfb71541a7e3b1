using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using BRARIVIA.Platform.ViewModels.Connections;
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
    public void The_sign_in_windows_remembered_login_and_password_are_what_the_next_start_loads()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // The sign-in window's own save (AuthorizationViewModel.SaveSettings) on the settings the start loaded;
            // the window's constructor needs the started container, so its fields are set as the constructor sets them.
            var settings = new PlatformSettings { SelectedCultureName = "de-DE", DatabaseBackupPeriod = TimeSpan.FromDays(3) };
            var window = RuntimeHelpers.GetUninitializedObject(typeof(AuthorizationViewModel));
            void Set(string field, object value) => typeof(AuthorizationViewModel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, value);
            Set("_commonSettings", Start(folder));
            Set("_platformSettings", settings);
            Set("_login", "trader");
            Set("_password", "pa55");
            Set("_remember", true);
            typeof(AuthorizationViewModel).GetMethod("SaveSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, null);

            // PlatformApplication.LoadPlatformSettings loads them under this key.
            var loaded = Start(folder).Load<PlatformSettings>(EmbeddedStringLoader.Lookup(1805333922), (DeserializeErrorEventHandler)null, null);

            Assert.Equal(("trader", "pa55", true), (loaded.Login, loaded.Password.ToSimpleString(), loaded.Remember));
            Assert.Equal(("de-DE", TimeSpan.FromDays(3)), (loaded.SelectedCultureName, loaded.DatabaseBackupPeriod));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
