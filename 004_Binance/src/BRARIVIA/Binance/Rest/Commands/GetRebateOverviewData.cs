/*
 * Holds one rebate overview record read from JSON, mapping the service's camelCase fields onto
 * typed properties; its brokerId is the value the rebate and new-user commands take as their
 * customer or agent code.
 */
using System;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;

#nullable enable

namespace BRARIVIA.Binance.Rest.Commands;

public class GetRebateOverviewData
{
	[JsonProperty(PropertyName = "brokerId", NullValueHandling = NullValueHandling.Ignore)]
	public string? BrokerId { get; set; }

	/// <summary>
	/// NullValueHandling.Ignore makes the deserializer skip a JSON null, so these value-type
	/// properties keep 0 instead of failing.
	/// </summary>
	[JsonProperty(PropertyName = "newTraderRebateCommission", NullValueHandling = NullValueHandling.Ignore)]
	public decimal NewTraderRebateCommission { get; set; }
	
	[JsonProperty(PropertyName = "oldTraderRebateCommission", NullValueHandling = NullValueHandling.Ignore)]
	public decimal OldTraderRebateCommission { get; set; }
	
	[JsonProperty(PropertyName = "totalTradeUser", NullValueHandling = NullValueHandling.Ignore)]
	public int TotalTradeUser { get; set; }
	
	[JsonProperty(PropertyName = "unit", NullValueHandling = NullValueHandling.Ignore)]
	public string? Unit { get; set; }
	
	[JsonProperty(PropertyName = "totalTradeVol", NullValueHandling = NullValueHandling.Ignore)]
	public decimal TotalTradeVol { get; set; }
	
	[JsonProperty(PropertyName = "totalRebateVol", NullValueHandling = NullValueHandling.Ignore)]
	public decimal TotalRebateVol { get; set; }
	
	/// <summary>
	/// Time is read through EpochTimeConverter; a JSON null is skipped and leaves the DateTime
	/// default.
	/// </summary>
	[JsonProperty(PropertyName = "time", NullValueHandling = NullValueHandling.Ignore)]
	[JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
	public DateTime Time { get; set; }
}
