using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRARIVIA.Core.Server;
using Utils.Common.Logging;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The program's connector loading (033's ConnectorLoader): it scans the dlls beside the entry
    // assembly for connector settings types, where the build puts each connector, and lists the ones
    // the account's licence grants.
    public class ConnectorLoaderTests
    {
        private sealed class Account : IAccountInfoProvider
        {
            private readonly HashSet<string> features;

            public Account(params string[] features) => this.features = new HashSet<string>(features);

            public AccountTypes AccountType => default;
            public DateTime? ExpiryDate => null;
            public IEnumerable<AccountRole> Roles => Enumerable.Empty<AccountRole>();
            public TimeSpan StoragePeriod => TimeSpan.Zero;
            public string ApiKey => null;
            public string BaseUrl => null;
            public bool CheckFeature(string key) => this.features.Contains(key);
            public IEnumerable<AccountHypothesis> Hypotheses => Enumerable.Empty<AccountHypothesis>();
            public AccountHypothesis TryGetHypothesis(string name) => null;
        }

        private static IEnumerable<Type> Load(IAccountInfoProvider account)
        {
            var loader = new ConnectorLoader(account, new Logger(Path.Combine(Path.GetTempPath(), "connector-loader-logs"), 1));
            loader.Reset();
            return loader.GetTemplates().Select(x => x.GetConnectorType()).ToArray();
        }

        [Fact]
        public void The_loader_finds_the_connectors_beside_the_program_and_lists_only_what_the_licence_grants()
        {
            var granted = Load(new Account("BitMEX", "FTX"));
            Assert.Equal(new[] { "BRARIVIA.Bitmex.BitmexConnectorSettings", "BRARIVIA.Ftx.FtxConnectorSettings" },
                granted.Select(x => x.FullName).OrderBy(x => x));
            Assert.Empty(Load(new Account()));
        }
    }
}
