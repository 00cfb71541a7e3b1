using System;
using BRARIVIA.Core.DataProvider.Requests;
using SyveFen;
using Xunit;

namespace Program.Tests.Platform
{
    // A chart panel offers the periods its connector's candle types map to (ChartExtensions.ToChartPeriod);
    // a candle type with no chart period throws instead of offering a wrong one.
    public class ChartPeriodTests
    {
        [Fact]
        public void CandleTypesBecomeTheChartPeriodsOfTheirLength()
        {
            Assert.Equal(ChartPeriod.H4, CandleTypes.Hour4.ToChartPeriod());
            Assert.Equal(ChartPeriod.S1, CandleTypes.Second.ToChartPeriod());
            Assert.Throws<ArgumentOutOfRangeException>(() => CandleTypes.Tick.ToChartPeriod());
        }
    }
}
