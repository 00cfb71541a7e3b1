/*
 * Represents one liquidation record read from JSON by Newtonsoft.Json, with each property bound to
 * a lowercase JSON key.
 */
using System;
using Newtonsoft.Json;
using BRARIVIA.Bybit.Enums;
using Utils.Common.Serialization;

namespace BRARIVIA.Bybit.Models;

public class BybitLiquidation
{
	[JsonProperty("symbol")]
	public string Symbol { get; set; }

	[JsonProperty("side")]
	public BybitSide Side { get; set; }

	[JsonProperty("price")]
	public decimal Price { get; set; }

	[JsonProperty("qty")]
	public decimal Quantity { get; set; }

	/// <summary>
	/// The time value is read through EpochTimeConverter rather than default date parsing.
	/// </summary>
	[JsonProperty("time")]
	[JsonConverter(typeof(EpochTimeConverter))]
	public DateTime Time { get; set; }
}
