using System;
using System.IO;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Xunit;

namespace Program.Tests.Platform;

public class LoggerSettingsTests
{
    [Fact]
    public void LoggingLevelsSavedOnExitAreAppliedToTheLoggerAndItsSourcesAtTheNextStart()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // The main view model saves the logger's settings on exit under the name the application's
            // start (ConfigureLogger) reads them from and applies them.
            var group = new SettingsGroup(folder, ".json", new NewtonsoftJsonSerializer());
            var logger = new Logger(folder, 1) { LoggingLevel = LoggingLevel.Debug };
            var feed = new Logger(folder, 1) { LoggerId = Guid.NewGuid(), LoggingLevel = LoggingLevel.Error, ParentLoggerSource = logger };
            group.Save<LoggerSourceSettings>(EmbeddedStringLoader.Lookup(1805331541), Logger.GetSettings(logger));

            var restarted = new Logger(folder, 1);
            var restartedFeed = new Logger(folder, 1) { LoggerId = feed.LoggerId, ParentLoggerSource = restarted };
            Logger.SetSettings(restarted, group.Load<LoggerSourceSettings>(EmbeddedStringLoader.Lookup(1805331541)));

            Assert.Equal(LoggingLevel.Debug, restarted.LoggingLevel);
            Assert.Equal(LoggingLevel.Error, restartedFeed.LoggingLevel);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
