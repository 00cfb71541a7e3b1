using BRARIVIA.Core.Server;
using BRARIVIA.SystemStatistics.Models;
using Utils.Common.SystemStatistics;
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests.Indicators;

// The program's indicator list (033's IndicatorCatalog): besides its custom folder it loads 012's two
// assemblies, OBVENO.Indicators.Technical and OBVENO.Indicators.Other, from the folder of the Indicator
// assembly, where the build puts them. The technical ones draw with WPF types, which do not load here.
public class IndicatorCatalogTests
{
    private sealed class Trace : ISystemStatisticsTrace
    {
        public void Write(SystemStatisticTypes type, ISystemStatisticData data) { }
    }

    [Fact]
    public void The_catalog_lists_the_other_indicators_built_beside_the_program()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        TraceExtensions.SetTrace(new Trace());
        var catalog = new IndicatorCatalog(folder, new UnlicensedAccount());
        catalog.RefreshAsync().Wait();

        Assert.Contains(catalog.GetItems(), d => d.Type.FullName == "OBVENO.Indicators.Other.CotIndex" && d.Type.Assembly.GetName().Name == "OBVENO.Indicators.Other");
        Directory.Delete(folder, true);
    }
}
