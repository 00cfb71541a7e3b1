using System;
using System.IO;
using OBVENO.Strategies.ATM;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The ATM strategy templates' store (033's StrategyTemplateManager): what it holds after the
    // stored templates are loaded again, as each login does.
    public class StrategyTemplateManagerTests
    {
        public class Bracket : ATMStrategy
        {
        }

        [Fact]
        public void A_second_reload_holds_each_stored_template_once()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var serializer = new NewtonsoftJsonSerializer { IncludeTypeName = true };
            try
            {
                var saved = new StrategyTemplateManager(new SettingsGroup(folder, ".json", serializer), serializer);
                saved.SaveTemplate(saved.CreateTemplate("Scalp", new Bracket()));

                var store = new StrategyTemplateManager(new SettingsGroup(folder, ".json", serializer), serializer);
                store.Reload();
                store.Reload();

                Assert.Equal("Scalp", Assert.Single(store.Templates).Name);
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
