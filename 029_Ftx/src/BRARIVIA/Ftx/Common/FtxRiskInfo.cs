using OBVENO.DataFeedsCore;

namespace BRARIVIA.Ftx.Common
{
	/// <summary>
	/// Margin and leverage of an FTX futures position; the connector copies it with "with" on each update.
	/// </summary>
	public record FtxRiskInfo : RiskInfo;
}
