/*
 * Stores per-contract all-prices settings: contract and connector identity, the date period (one
 * month by default), price scale 1, optional start and end dates, grid layout text, and a
 * collapsed flag that starts true.
 */
using BRARIVIA.Core;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Platform.Settings.AllPrices;

public class AllPricesSettings : IContractSettings
{
    public AllPricesSettings()
    {
        IsCollapsed = true;
    }

    #region Properties

    public long? ContractId { get; set; }
    public ContractIdentifier? ContractIdentifier { get; set; }
    public Guid? ConnectorId { get; set; }
    public string ConnectorName { get; set; }
    public AllPriceIntervals SelectedDatePeriod { get; set; } = AllPriceIntervals.OneMonth;
    public int PriceScale { get; set; } = 1;
    public bool IsCollapsed { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public string GridLayout { get; set; }

    #endregion
}
