/*
 * Builds the GET request for recent rebate records. The command serializes its customer, time
 * range, limit and receive window as parameters and names GetRebateRecentResponse as its reply
 * type. GetCommand resolves the path and knows only the Spot API.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;

#nullable enable

namespace BRARIVIA.Binance.Rest.Commands;

internal class GetRebateRecentCommand : BaseCommand<GetRebateRecentResponse>
{
	public GetRebateRecentCommand()
		: base(HttpMethods.Get, 1, true)
	{
		// Limit starts at 500, and because an int is never null it is always sent unless the
		// caller changes it.
		Limit = 500;
	}
	
	/// <summary>
	/// Required, customer <see cref="GetRebateOverviewData.BrokerId"/>
	/// </summary>
	[DataMember(Order = 1)]
	[JsonProperty(PropertyName = "customerId", NullValueHandling = NullValueHandling.Ignore)]
	public string? CustomerId { get; set; }
	
	/// <summary>
	/// StartTime and EndTime are non-nullable, so they are always written through
	/// EpochTimeConverter; only RecvWindow is dropped when left null.
	/// </summary>
	[DataMember(Order = 2)]
	[JsonProperty(PropertyName = "startTime", NullValueHandling = NullValueHandling.Ignore)]
	[JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
	public DateTime StartTime { get; set; }
	
	[DataMember(Order = 3)]
	[JsonProperty(PropertyName = "endTime", NullValueHandling = NullValueHandling.Ignore)]
	[JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
	public DateTime EndTime { get; set; }
	
	[DataMember(Order = 4)]
	[JsonProperty(PropertyName = "limit", NullValueHandling = NullValueHandling.Ignore)]
	public int Limit { get; set; }
	
	[DataMember(Order = 5)]
	[JsonProperty(PropertyName = "recvWindow", NullValueHandling = NullValueHandling.Ignore)]
	public int? RecvWindow { get; set; }

	#region Overrides of BaseCommand

	public override string GetCommand(ApiTypes apiType)
	{
		return apiType switch
		{
			ApiTypes.Spot => "/sapi/v1/apiReferral/rebate/recentRecord",
			_ => throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null)
		};
	}

	#endregion
}
