/*
 * Asks, on the Spot API only, whether a user is new under a given agent code; the reply is typed
 * as GetSpotIfNewUserResponse.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;

#nullable enable

namespace BRARIVIA.Binance.Rest.Commands;

internal class GetSpotIfNewUserCommand : BaseCommand<GetSpotIfNewUserResponse>
{
	/// <summary>
	/// Required client broker id <see cref="GetRebateOverviewData.BrokerId"/>
	/// </summary>
	[DataMember(Order = 1)]
	[JsonProperty(PropertyName = "apiAgentCode", NullValueHandling = NullValueHandling.Ignore)]
	public string? BrokerId { get; set; }
	
	/// <summary>
	/// RecvWindow is nullable, so NullValueHandling.Ignore leaves it out when unset, while BrokerId
	/// above is sent under the apiAgentCode name.
	/// </summary>
	[DataMember(Order = 2)]
	[JsonProperty(PropertyName = "recvWindow", NullValueHandling = NullValueHandling.Ignore)]
	public int? RecvWindow { get; set; }

	#region Overrides of BaseCommand

	public override string GetCommand(ApiTypes apiType)
	{
		return apiType switch
		{
			ApiTypes.Spot => "/sapi/v1/apiReferral/ifNewUser",
			_ => throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null)
		};
	}

	#endregion
}
