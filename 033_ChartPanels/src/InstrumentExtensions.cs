/*
 * Turns interview answers about markets and analysis styles into contract lists, per-market
 * contract groups, screen rectangles for docking windows and chart image resources. Contract
 * selection starts from fixed code lists: GetInterestedContracts unions the lists of the markets
 * the user picked and filters the provider's contracts by code, and GroupContractsByMarket then
 * sorts each selected contract into integer-keyed buckets. Crypto contracts are looked up
 * separately by security id. The methods share no state, and each call enumerates the code lists
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Common;

using BRARIVIA.Core;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.SystemStatistics.Models;
using System.Windows;
using Window = System.Windows.Window;
using Utils.Common.Collections;

static class InstrumentExtensions {
	public static IConnectorSettings FindConnectorSettings(this IRecommendedTemplateSource d, string s) {
		// The name match is ordinal and ignores case, and the first match wins. With no match, the
		// null-conditional call returns null instead of throwing.
		ConnectorDescriptor connector = d.GetTemplates().FirstOrDefault(x => string.Compare(x.Name, s, StringComparison.OrdinalIgnoreCase) == 0);
		return connector?.CreateSettings();
	}

	public static IEnumerable<BRARIVIA.Core.Models.Contract> GetInterestedContracts(this IInstrumentsProvider d, InterviewData s) {
		// A set is used so that a code listed under more than one chosen market is kept only once.
		// Markets that were not chosen add no codes.
		var dict_code_contracts = new HashSet<string>();

		if (s.InterestMarketUSEUFutures)
			dict_code_contracts.UnionWith(s.GetUSEUFuturesContractCodes());

		if (s.InterestMarketMOEX)
			dict_code_contracts.UnionWith(s.GetMoexSymbols());

		if (s.InterestMarketUSEUStocks)
			dict_code_contracts.UnionWith(s.GetUsEuStockSymbols());

		if (s.InterestMarketForex)
			dict_code_contracts.UnionWith(s.GetForexContractCodes());

		// Where is lazy, so the provider's contracts are read only when the caller enumerates the
		// result.
		return d.Contracts.Where(x => dict_code_contracts.Contains(x.Code));
	}

	public static Dictionary<int, IList<BRARIVIA.Core.Models.Contract>> GroupContractsByMarket(this IInstrumentsProvider d, InterviewData s) {
		var res = new Dictionary<int, IList<BRARIVIA.Core.Models.Contract>>();

		var ccodesUSEUfutures = s.GetUSEUFuturesContractCodes().ToSet();
		var ccodesMOEX = s.GetMoexSymbols().ToSet();
		var ccodesUSEUstocks = s.GetUsEuStockSymbols().ToSet();
		var ccodesForex = s.GetForexContractCodes().ToSet();

		// A contract whose code appears in several market lists can land in more than one bucket.
		// Keys 1, 3, 4 and 5 are filled here, and key 2 is filled below.
		foreach (var contract in d.GetInterestedContracts(s)) {
			bool inUSEUFut = ccodesUSEUfutures.Contains(contract.Code);
			bool inMOEX = ccodesMOEX.Contains(contract.Code);
			bool inUSEUStocks = ccodesUSEUstocks.Contains(contract.Code);
			bool inForex = ccodesForex.Contains(contract.Code);

			// Futures and forex contracts are kept only if IsContinuos is set, while MOEX and
			// stock contracts are not filtered on it. Each market's own flag is checked again so
			// that a code brought in by another chosen market does not go into a bucket for a
			// market the user did not pick.
			if (inUSEUFut && s.InterestMarketUSEUFutures && contract.IsContinuos) //UsEu & Futures
				AppendTo(res, 1, contract);

			if (inMOEX && s.InterestMarketMOEX) //MOEX & futures
				AppendTo(res, 3, contract);

			if (inUSEUStocks && s.InterestMarketUSEUStocks) //USEU equities
				AppendTo(res, 4, contract);

			if (inForex && s.InterestMarketForex && contract.IsContinuos) //Forex
				AppendTo(res, 5, contract);
		}
		// Crypto ids do not pass through GetInterestedContracts and are resolved one by one. Ids
		// with no matching contract are dropped, and key 2 is set only when at least one contract
		// is found.
		if (s.InterestMarketCryptoCurrencies) {
			var cbtc_ids = s.GetCryptoCurrencyIDs();
			List<BRARIVIA.Core.Models.Contract> ext_contracts = cbtc_ids.Select(d.TryGetContractBySecurityId).Where(x => x != null).ToList();
			if (ext_contracts != null && ext_contracts.Count > 0)
				res[2] = ext_contracts;
		}
		return res;

		// The list is created the first time a key is used, so markets without matches have no key
		// in the result.
		static void AppendTo(IDictionary<int, IList<BRARIVIA.Core.Models.Contract>> dict, int guid, BRARIVIA.Core.Models.Contract contract) {
			if (!dict.TryGetValue(guid, out var list))
				dict[guid] = list = new List<BRARIVIA.Core.Models.Contract>();

			list.Add(contract);
		}
	}

	private static IEnumerable<string> GetUSEUFuturesContractCodes(this InterviewData d) {
		yield return "NG";
		yield return "GC";
		yield return "ZB";
		yield return "ES";
		yield return "CL";
        yield return "SI";
		yield return "HO";
	}

	private static IEnumerable<string> GetCryptoCurrencyIDs(this InterviewData d) {
		yield return "XXBTZUSD.B.XBTC_USD";
	}

	public static IEnumerable<string> GetMoexSymbols(this InterviewData d) {
		yield return "SBER";
		yield return "VTB";
		yield return "SBERP";
		yield return "LKOH";
		yield return "GAZPR";
    }

	public static IEnumerable<string> GetUsEuStockSymbols(this InterviewData d) {
		yield return "AAPL";
		yield return "QCOM";
		yield return "INTC";
	}

	private static IEnumerable<string> GetForexContractCodes(this InterviewData d) {
		yield return "EURUSD.TOM|FXCM";
        yield return "USDRUB.TOM|FXCM";
	}

	public static IEnumerable<Rect> GetDockLayoutRects(this ICurrentDockLayoutManagerService d, int windowWidthColumns) {
		// Fewer than two windows produce no rectangles.
		if (windowWidthColumns < 2)
			yield break;

		// The working area of the primary screen is mapped into the layout's coordinates. The
		// corner goes through PointFromScreen and the size is multiplied by the scale, so
		// 1920×1040 at scale 0.8 becomes 1536×832.
		var primaryScreen = System.Windows.Forms.Screen.PrimaryScreen!.WorkingArea;
		var topLeft = d.PointFromScreen(new Point(primaryScreen.X, primaryScreen.Y));
		var scale = d.GetScaleFromScreen();
		var sz = new Size(primaryScreen.Width * scale.X, primaryScreen.Height * scale.Y);

		if (windowWidthColumns == 2) {
			// 1. [1 2]
			yield return new(topLeft.X, topLeft.Y, sz.Width / 2, sz.Height);
			yield return new(topLeft.X + sz.Width / 2, topLeft.Y, sz.Width / 2, sz.Height);
		}
		else if (windowWidthColumns == 3) {
			// 1. [1 3/2]
			yield return new(topLeft.X, topLeft.Y, sz.Width / 2, sz.Height / 2);
			// With three windows, the left half is split into a top and a bottom cell and the
			// third window takes the whole right half. At 1536×832 that gives two 768×416 cells
			// and one 768×832 cell.
			yield return new(topLeft.X, topLeft.Y + sz.Height / 2, sz.Width / 2, sz.Height / 2);
			yield return new(topLeft.X + sz.Width / 2, topLeft.Y, sz.Width / 2, sz.Height);
		}
		else if (windowWidthColumns > 3) {
			// 1. [1 2x2]
			yield return new(topLeft.X, topLeft.Y, sz.Width / 2, sz.Height / 2);
			// Any count above three gets the same 2×2 grid of quarter cells, so at most four
			// rectangles are yielded.
			yield return new(topLeft.X, topLeft.Y + sz.Height / 2, sz.Width / 2, sz.Height / 2);
			yield return new(topLeft.X + sz.Width / 2, topLeft.Y, sz.Width / 2, sz.Height / 2);
			yield return new(topLeft.X + sz.Width / 2, topLeft.Y + sz.Height / 2, sz.Width / 2, sz.Height / 2);
		}
	}

	/// <summary>
	/// Images come in a fixed order by interest; only calbevan supplies secondary and tertiary
	/// data, the rest pass null.
	/// </summary>
	public static IEnumerable<ChartImageResource> GetAnalystImages(this InterviewData d) {
		// Each chosen interest adds its images in this fixed order, and the caller sees them in
		// the same sequence.
		if (d.InterestAnalystFootprintClusterCharts) {
			yield return new(BRARIVIA.Platform.Properties.Resources.start_footprint1, null, null);
			yield return new(BRARIVIA.Platform.Properties.Resources.start_footprint2, null, null);
		}
		if (d.InterestAnalystTPOMarketProfiles) {
			yield return new(BRARIVIA.Platform.Properties.Resources.start_tpo1, null, null);
			yield return new(BRARIVIA.Platform.Properties.Resources.start_tpo2, null, null);
		}
		if (d.InterestAnalystCalbeVan) {
			yield return new(
				BRARIVIA.Platform.Properties.Resources.start_calbevan1,
				BRARIVIA.Platform.Properties.Resources.Separated_trades,
				BRARIVIA.Platform.Properties.Resources.SMartDOM_Dark_with_notes_
			);
		}
		if (d.InterestAnalystMarketDepthHeatmap) {
			yield return new(BRARIVIA.Platform.Properties.Resources.Analysis_of_the_DOM_dynamics__heatmap_, null, null);
		}
		if (d.InterestAnalystCOTReports) {
			yield return new(BRARIVIA.Platform.Properties.Resources.start_COT_reports, null, null);
		}
		if (d.InterestAnalystStandardTechnical) {
			yield return new(BRARIVIA.Platform.Properties.Resources.start_techanalysis, null, null);
		}
	}

	/// <summary>
	/// The three arrays are positional. SecondaryData and TertiaryData may be null.
	/// </summary>
	public record ChartImageResource(byte[] PrimaryData, byte[] SecondaryData, byte[] TertiaryData);
}
