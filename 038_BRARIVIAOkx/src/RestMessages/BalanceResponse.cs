/*
 * Newtonsoft mapping of the OKX REST balance response, in which each BalanceData item holds
 * account-level totals plus per-currency Details. Numeric fields are kept as strings, so values
 * can be converted later with helpers such as StrToDecimal, which reads an empty or unparsable
 * string as 0.
 */
using BRARIVIA.Okx.WsMessages.Pushes;
using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages
{
   public class BalanceData
   {
      [JsonProperty("adjEq")]
      public string AdjEquityUsd { get; set; } = null!;

      [JsonProperty("details")]
      public BalanceInfo[] Details { get; set; } = null!;

      [JsonProperty("imr")]
      public string Imr { get; set; } = null!;

      [JsonProperty("isoEq")]
      public string IsolatedEqUsd { get; set; } = null!;

      [JsonProperty("mgnRatio")]
      public string MarginRatio { get; set; } = null!;

      [JsonProperty("mmr")]
      public string MaintenanceMargin { get; set; } = null!;

      [JsonProperty("notionalUsd")]
      public string notionalUsd { get; set; } = null!;

      [JsonProperty("ordFroz")]
      public string OrdFroz { get; set; } = null!;

      [JsonProperty("totalEq")]
      public string TotalEqUsd { get; set; } = null!;

      /// <summary>
      /// The update time stays a raw string; no conversion to a date happens here.
      /// </summary>
      [JsonProperty("uTime")]
      public string Time { get; set; } = null!;
   }

   /// <summary>
   /// Data is an array, so an account summary arrives as one or more BalanceData entries alongside
   /// the base RestResponse fields.
   /// </summary>
   public class BalanceResponse : RestResponse
   {
      [JsonProperty("data")]
      public BalanceData[] Data { get; set; } = null!;
   }
}
