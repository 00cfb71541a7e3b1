using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
        [Fact]
        public void The_loader_finds_the_connectors_beside_the_program_and_lists_none_the_licence_does_not_grant()
        {
            var loader = new ConnectorLoader(new UnlicensedAccount(), new Logger(Path.Combine(Path.GetTempPath(), "connector-loader-logs"), 1));
            loader.Reset();

            Assert.Empty(loader.GetTemplates());
            var found = (IEnumerable<ConnectorDescriptor>)typeof(ConnectorLoader).GetField("_connectors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loader);
            var names = found.Select(x => x.GetConnectorType().FullName).ToArray();
            Assert.Contains("BRARIVIA.Bitmex.BitmexConnectorSettings", names);
            Assert.Contains("BRARIVIA.Ftx.FtxConnectorSettings", names);
        }
    }
}
