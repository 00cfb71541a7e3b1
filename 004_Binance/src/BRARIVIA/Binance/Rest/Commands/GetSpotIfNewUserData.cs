/*
 * Holds the new-user check result read from JSON; its apiAgentCode field shares its name with the
 * parameter that GetSpotIfNewUserCommand sends.
 */
using Newtonsoft.Json;

#nullable enable

namespace BRARIVIA.Binance.Rest.Commands;

public class GetSpotIfNewUserData
{
	/// <summary>
	/// Required client broker id <see cref="GetRebateOverviewData.BrokerId"/>
	/// </summary>
	[JsonProperty(PropertyName = "apiAgentCode", NullValueHandling = NullValueHandling.Ignore)]
	public string? ApiAgentCode { get; set; }

	/// <summary>
	/// A JSON null for these value types is skipped, leaving false or 0.
	/// </summary>
	[JsonProperty(PropertyName = "rebateWorking", NullValueHandling = NullValueHandling.Ignore)]
	public bool RebateWorking { get; set; }
	
	[JsonProperty(PropertyName = "ifNewUser", NullValueHandling = NullValueHandling.Ignore)]
	public bool IfNewUser { get; set; }

	[JsonProperty(PropertyName = "referrerId", NullValueHandling = NullValueHandling.Ignore)]
	public long ReferrerId { get; set; }
}
