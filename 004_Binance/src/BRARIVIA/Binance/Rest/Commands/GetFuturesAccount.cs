/*
 * Declares the shapes that futures account and leverage-bracket JSON is read into.
 * FuturesAccountData holds a set of per-asset balances and a set of positions.
 * FuturesLeverageBracketsResponse hands its array type to the base response and exposes the stored
 * data as that array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BRARIVIA.Binance.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
  internal class FuturesAccountData
  {
    /// <summary>
    /// Declared as IEnumerable, so the caller gets whatever collection the deserializer builds. If
    /// the JSON lacks the key, this stays null.
    /// </summary>
    private IEnumerable<FuturesAssetData> assets;

    [JsonProperty(PropertyName = "assets")]
    public IEnumerable<FuturesAssetData> Assets
    {
      get { return assets; }
      set { assets = value; }
    }

    private IEnumerable<FuturesPositionData> positions;

    [JsonProperty(PropertyName = "positions")]
    public IEnumerable<FuturesPositionData> Positions
    {
      get { return positions; }
      set { positions = value; }
    }
  }

  /// <summary>
  /// One asset's balances as IAssetData. Each balance is a non-nullable decimal, so a missing field
  /// reads as 0.
  /// </summary>
  internal class FuturesAssetData : IAssetData
  {
    private string asset;

    [JsonProperty(PropertyName = "asset")]
    public string Asset
    {
      get { return asset; }
      set { asset = value; }
    }

    private decimal marginBalance;

    [JsonProperty(PropertyName = "marginBalance")]
    public decimal MarginBalance
    {
      get { return marginBalance; }
      set { marginBalance = value; }
    }

    private decimal walletBalance;

    [JsonProperty(PropertyName = "walletBalance")]
    public decimal WalletBalance
    {
      get { return walletBalance; }
      set { walletBalance = value; }
    }

    private decimal unrealizedProfit;

    [JsonProperty(PropertyName = "unrealizedProfit")]
    public decimal UnrealizedProfit
    {
      get { return unrealizedProfit; }
      set { unrealizedProfit = value; }
    }

    private decimal availableBalance;

    [JsonProperty(PropertyName = "availableBalance")]
    public decimal AvailableBalance
    {
      get { return availableBalance; }
      set { availableBalance = value; }
    }
  }

  internal class FuturesLeverageBracketsResponse : BRARIVIA.Binance.Rest.Common.BaseRestResponse
	{
    /// <summary>
    /// The base constructor receives the message channel and typeof(BracketContainerData[]), which
    /// is the type the base keeps in Data.
    /// </summary>
    public FuturesLeverageBracketsResponse() : base(SystemMessages.MessageChannelTypes.FuturesLeverageBrackets, typeof(BracketContainerData[])) { }

    public BracketContainerData[] Data
    {
      // A null base.Data casts to null. A value of any other type throws InvalidCastException
      // here.
      get { return (BracketContainerData[])base.Data; }
      set { base.Data = value; }
    }
	}
}
