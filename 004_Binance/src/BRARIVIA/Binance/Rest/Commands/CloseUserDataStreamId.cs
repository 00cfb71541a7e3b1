/*
 * Describes a request that closes a user data stream by its listen key. It declares no
 * constructor, so the base class's parameterless constructor sets the HTTP method and CommandType.
 */
using System;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
	internal class CloseUserDataStreamId : BaseCommand<CloseUserDataStreamIdResponse>
	{
    private string listenKey;

    [JsonProperty(PropertyName = "listenKey", NullValueHandling = NullValueHandling.Ignore)]
    public string ListenKey
    {
      get { return listenKey; }
      set { listenKey = value; }
    }

    /// <summary>
    /// Spot and Margin share the userDataStream path under different prefixes, while Futures uses
    /// the listenKey path. Any other value throws.
    /// </summary>
    public override string GetCommand(ApiTypes apiType)
    {
      switch (apiType)
      {
        case ApiTypes.Spot:
          return "/api/v3/userDataStream";
        case ApiTypes.Margin:
          return "/sapi/v1/userDataStream";
        case ApiTypes.Futures:
          return "/fapi/v1/listenKey";
        default:
          throw new ArgumentOutOfRangeException("apiType", apiType, null);
      }
    }
  }
}
