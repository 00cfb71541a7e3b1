/*
 * Describes one user action: its source, type and name, the contract, instrument and connector
 * involved, an optional duration and the chart renderer and scale settings. These values sit on
 * top of the shared client fields.
 */
using System;
using System.Net.Http;

namespace BRARIVIA.SystemStatistics.Models;
public class UserActionData : ClientDataBase
{
	public UserActionSources Source { get; set; }
	public UserActionTypes ActionType { get; set; }
	public string Action { get; set; }
	public string Description { get; set; }
	public string Contract { get; set; }
	public string Exchange { get; set; }
	public string Instrument { get; set; }
	public string InstrumentGroup { get; set; }
	public bool ContractIsContinuous { get; set; }
	public string ContractType { get; set; }
	public string TimeFrame { get; set; }
	public string ConnectorType { get; set; }
	public bool? IsDemoConnector { get; set; }
	/// <summary>
	/// Each duration unit is a separate nullable value. Nothing here derives one unit from another,
	/// so a sender may fill any subset.
	/// </summary>
	public double? DurationInMilliseconds { get; set; }
	public double? DurationInSeconds { get; set; }
	public double? DurationInMinutes { get; set; }
	public double? DurationInHours { get; set; }
	public string ChartRendererType { get; set; }
	public string SmartDOMRendererType { get; set; }
	public bool? ChartUseAutoScale { get; set; }
	public bool? ChartScaleByLower { get; set; }
	public int? ChartCustomScale { get; set; }
	public int? ChartAutoScale { get; set; }
}
