using System;
using System.IO;
using OBVENO.Strategies.ATM;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Xunit;

namespace Program.Tests.Platform
{
    // The program's ATM strategy templates (033's StrategyTemplateManager): a template is a copy
    // of a strategy under the template's name, written to the settings folder, and made into a
    // strategy of the same type and settings again after a reload.
    public class StrategyTemplateTests
    {
        public class Bracket : ATMStrategy
        {
            public int StopLoss { get; set; }
        }

        [Fact]
        public void A_template_is_saved_under_its_name_and_made_into_a_strategy_again()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var serializer = new NewtonsoftJsonSerializer { IncludeTypeName = true };
            try
            {
                var store = new StrategyTemplateManager(new SettingsGroup(folder, ".json", serializer), serializer);
                var strategy = new Bracket { Name = "live", StopLoss = 12 };
                store.SaveTemplate(store.CreateTemplate("Scalp", strategy));
                Assert.Equal("live", strategy.Name);

                var reloaded = new StrategyTemplateManager(new SettingsGroup(folder, ".json", serializer), serializer);
                reloaded.Reload();
                // Each login loads the stored templates again; the list still holds each once.
                reloaded.Reload();
                var made = Assert.IsType<Bracket>(reloaded.InstantiateTemplate(Assert.Single(reloaded.Templates)));
                Assert.Equal(("Scalp", 12), (made.Name, made.StopLoss));
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
