using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRARIVIA.Core.Server;
using BRARIVIA.Platform.Settings.Strategies;
using BRARIVIA.SystemStatistics.Models;
using Utils.Common.SystemStatistics;
using Xunit;

namespace Program.Tests.Platform
{
    // The program's strategy list (033's StrategyLoader, which the platform builds over its
    // strategies folder): every concrete strategy in a dll put into that folder is listed as a
    // custom strategy of its kind, and the opening is traced as one with custom strategies.
    public class StrategyLoaderTests
    {
        internal sealed class Trace : ISystemStatisticsTrace
        {
            public readonly List<ISystemStatisticData> Written = new();
            public void Write(SystemStatisticTypes type, ISystemStatisticData data) => Written.Add(data);
        }

        [Fact]
        public void A_strategy_in_a_dll_of_the_strategies_folder_is_listed_as_a_custom_strategy_of_its_kind()
        {
            var folder = Path.Combine(Path.GetTempPath(), "strategies-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // this test assembly holds a concrete ATM strategy (StrategyTemplateTests.Bracket)
            File.Copy(typeof(StrategyLoaderTests).Assembly.Location, Path.Combine(folder, "MyStrategies.dll"));
            var trace = new Trace();
            TraceExtensions.SetTrace(trace);

            var loader = new StrategyLoader(folder, new UnlicensedAccount());
            loader.RefreshAsync().Wait();

            var bracket = Assert.Single(loader.GetItems(), d => d.Type.FullName == typeof(StrategyTemplateTests.Bracket).FullName);
            Assert.True(bracket.IsCustom);
            Assert.Equal(StrategyTypes.ATM, bracket.GetKind());
            Assert.Equal("True", Assert.IsType<UserActionData>(Assert.Single(trace.Written)).Description);
        }
    }
}
