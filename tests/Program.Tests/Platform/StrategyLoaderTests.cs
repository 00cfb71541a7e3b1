using System;
using System.IO;
using BRARIVIA.Platform.Settings.Strategies;
using Xunit;

namespace Program.Tests.Platform
{
    // The program's strategy list (033's StrategyLoader, which the platform builds over its
    // strategies folder): when the user reloads the strategies (the main view model's
    // ContractWatcher.ReloadAsync), every concrete strategy in a dll put into that folder is listed
    // as a custom strategy of its kind.
    public class StrategyLoaderTests
    {
        [Fact]
        public void A_strategy_in_a_dll_of_the_strategies_folder_is_listed_as_a_custom_strategy_of_its_kind()
        {
            var folder = Path.Combine(Path.GetTempPath(), "strategies-" + Guid.NewGuid().ToString("N"));
            var loader = new StrategyLoader(folder, new UnlicensedAccount());
            // this test assembly holds a concrete ATM strategy (StrategyTemplateTests.Bracket)
            File.Copy(typeof(StrategyLoaderTests).Assembly.Location, Path.Combine(folder, "MyStrategies.dll"));

            loader.ReloadAsync().Wait();

            var bracket = Assert.Single(loader.GetItems(), d => d.Type.FullName == typeof(StrategyTemplateTests.Bracket).FullName);
            Assert.True(bracket.IsCustom);
            Assert.Equal(StrategyTypes.ATM, bracket.GetKind());
            Directory.Delete(folder, true);
        }
    }
}
