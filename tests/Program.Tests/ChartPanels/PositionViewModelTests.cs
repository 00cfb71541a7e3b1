using System.Runtime.CompilerServices;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // One row of the positions list (033's PositionViewModel): what it shows of the position it is
    // given.
    public class PositionViewModelTests
    {
        [Fact]
        public void A_position_with_risk_data_shows_it_has_risk_info()
        {
            // The row's base (DevExpress ViewModelBase) loads WPF in its constructor, so the row is made
            // without it; its constructor only keeps the two services the close command uses.
            var row = (PositionViewModel)RuntimeHelpers.GetUninitializedObject(typeof(PositionViewModel));

            row.Model = new Position { Volume = 1, Risk = new RiskInfo { Leverage = 10 } };

            Assert.Equal((true, 10m), (row.HasRiskInfo, row.Leverage));
        }
    }
}
