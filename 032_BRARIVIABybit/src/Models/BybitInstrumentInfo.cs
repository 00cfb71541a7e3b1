/*
 * Holds one instrument's market snapshot as read from JSON by Newtonsoft.Json, keeping most
 * prices, rates and amounts as scaled integers whose E4, E6 or E8 suffix gives the power of ten. A
 * few read-only decimal views divide those integers back out on demand and are excluded from
 * serialization. IncrementUpdate folds a later, possibly partial snapshot into an existing
 * instance in place, so a caller can keep one object per instrument and apply updates to it.
 * ToString renders the stored fields as a multi-line text block for logging.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace BRARIVIA.Bybit.Models;

public class BybitInstrumentInfo
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("symbol")]
    public string Symbol { get; set; }

    [JsonProperty("last_price_e4")]
    public long? LastPriceE4 { get; set; }

    /// <summary>
    /// Divides the four-decimal scaled integer by 10000 in decimal arithmetic, so 123456 reads as
    /// exactly 12.3456; a null LastPriceE4 gives null.
    /// </summary>
    [JsonIgnore]
    public decimal? LastPrice => LastPriceE4.HasValue ? (decimal)LastPriceE4.Value / 10000 : null;

    [JsonProperty("last_tick_direction")]
    public string LastTickDirection { get; set; }

    [JsonProperty("prev_price_24h_e4")]
    public long? PrevPrice24hE4 { get; set; }

    [JsonProperty("price_24h_pcnt_e6")]
    public long? Price24hPcntE6 { get; set; }

    [JsonProperty("high_price_24h_e4")]
    public long? HighPrice24hE4 { get; set; }

    [JsonProperty("low_price_24h_e4")]
    public long? LowPrice24hE4 { get; set; }

    [JsonProperty("prev_price_1h_e4")]
    public long? PrevPrice1hE4 { get; set; }

    [JsonProperty("price_1h_pcnt_e6")]
    public long? Price1hPcntE6 { get; set; }

    [JsonProperty("mark_price_e4")]
    public long? MarkPriceE4 { get; set; }

    /// <summary>
    /// Uses the same scaling as LastPrice: a MarkPriceE4 of 5000000 reads as 500, and null stays
    /// null.
    /// </summary>
    [JsonIgnore]
    public decimal? MarkPrice => MarkPriceE4.HasValue ? (decimal)MarkPriceE4.Value / 10000 : null;

    [JsonProperty("index_price_e4")]
    public long? IndexPriceE4 { get; set; }

    /// <summary>
    /// Has no storage of its own and acts as a scaled view over OpenInterest. Setting 250000000
    /// stores 2 after integer division drops the remainder, so reading it back gives 200000000.
    /// Null passes through in both directions via lifted arithmetic. If the JSON carries both
    /// open_interest_e8 and open_interest, whichever the serializer sets last determines the stored
    /// value.
    /// </summary>
    [JsonProperty("open_interest_e8")]
    public long? OpenInterestE8 { get => OpenInterest * 100000000; set => OpenInterest = value.HasValue ? value.Value / 100000000 : null; }

    [JsonProperty("open_interest")]
    public long? OpenInterest { get; set; }

    [JsonProperty("open_value_e8")]
    public long? OpenValueE8 { get; set; }

    [JsonProperty("total_turnover_e8")]
    public long? TotalTurnoverE8 { get; set; }

    [JsonProperty("turnover_24h_e8")]
    public long? Turnover24hE8 { get; set; }

    [JsonProperty("total_volume")]
    public long? TotalVolume { get; set; }

    [JsonProperty("volume_24h")]
    public long? Volume24h { get; set; }

    [JsonProperty("funding_rate_e6")]
    public long? FundingRateE6 { get; set; }

    /// <summary>
    /// Uses six decimals rather than four: a FundingRateE6 of 100 reads as 0.0001.
    /// </summary>
    [JsonIgnore]
    public decimal? FundingRate => FundingRateE6.HasValue ? (decimal)FundingRateE6.Value / 1000000 : null;

    [JsonProperty("predicted_funding_rate_e6")]
    public long? PredictedFundingRateE6 { get; set; }

    [JsonProperty("cross_seq")]
    public long CrossSeq { get; set; }

    /// <summary>
    /// Non-nullable, so a JSON object without created_at leaves DateTime.MinValue here; the same
    /// applies to the other non-nullable fields, which default to 0.
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; set; }

    [JsonProperty("next_funding_time")]
    public DateTime? NextFundingTime { get; set; }

    [JsonProperty("countdown_hour")]
    public int CountdownHour { get; set; }

    /// <summary>
    /// Copies each nullable field from source only when it has a value, so a null in source means
    /// that field is unchanged. Id and Symbol are never written, so the caller must pair source
    /// with the matching instrument beforehand. A null source throws NullReferenceException at the
    /// first property access.
    /// </summary>
    public void IncrementUpdate(BybitInstrumentInfo source)
    {
        // Scratch variable reused on each line so every source property is read once, then tested
        // and assigned.
        long? v;
        LastPriceE4 = (v = source.LastPriceE4).HasValue ? v : LastPriceE4;
        LastTickDirection = source.LastTickDirection ?? LastTickDirection;
        PrevPrice24hE4 = (v = source.PrevPrice24hE4).HasValue ? v : PrevPrice24hE4;
        Price24hPcntE6 = (v = source.Price24hPcntE6).HasValue ? v : Price24hPcntE6;
        HighPrice24hE4 = (v = source.HighPrice24hE4).HasValue ? v : HighPrice24hE4;
        LowPrice24hE4 = (v = source.LowPrice24hE4).HasValue ? v : LowPrice24hE4;
        PrevPrice1hE4 = (v = source.PrevPrice1hE4).HasValue ? v : PrevPrice1hE4;
        Price1hPcntE6 = (v = source.Price1hPcntE6).HasValue ? v : Price1hPcntE6;
        MarkPriceE4 = (v = source.MarkPriceE4).HasValue ? v : MarkPriceE4;
        IndexPriceE4 = (v = source.IndexPriceE4).HasValue ? v : IndexPriceE4;
        // Copying OpenInterest also moves OpenInterestE8, since that property is computed from it,
        // so the E8 form needs no line of its own.
        OpenInterest = (v = source.OpenInterest).HasValue ? v : OpenInterest;
        OpenValueE8 = (v = source.OpenValueE8).HasValue ? v : OpenValueE8;
        TotalTurnoverE8 = (v = source.TotalTurnoverE8).HasValue ? v : TotalTurnoverE8;
        Turnover24hE8 = (v = source.Turnover24hE8).HasValue ? v : Turnover24hE8;
        TotalVolume = (v = source.TotalVolume).HasValue ? v : TotalVolume;
        Volume24h = (v = source.Volume24h).HasValue ? v : Volume24h;
        FundingRateE6 = (v = source.FundingRateE6).HasValue ? v : FundingRateE6;
        PredictedFundingRateE6 = (v = source.PredictedFundingRateE6).HasValue ? v : PredictedFundingRateE6;

        // These four are copied unconditionally, unlike the nullable fields. A partial
        // update that omits them resets CrossSeq, CountdownHour and the dates to their defaults.
        // NextFundingTime is nullable and keeps its current value when the source has none.
        CrossSeq = source.CrossSeq;
        CreatedAt = source.CreatedAt;
        UpdatedAt = source.UpdatedAt;
        NextFundingTime = source.NextFundingTime ?? NextFundingTime;
        CountdownHour = source.CountdownHour;
    }

    /// <summary>
    /// Starts with the class name, writes one four-space-indented "Name = value" line per field
    /// plus the LastPrice view, and ends with a blank line. Null values print as empty text.
    /// Numbers and dates are formatted with the current culture.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder(nameof(BybitInstrumentInfo));
        sb.AppendLine();
        sb.AppendLine($"    {nameof(Id)} = {Id}");
        sb.AppendLine($"    {nameof(Symbol)} = {Symbol}");
        sb.AppendLine($"    {nameof(LastPriceE4)} = {LastPriceE4}");
        sb.AppendLine($"    {nameof(LastPrice)} = {LastPrice}");
        sb.AppendLine($"    {nameof(LastTickDirection)} = {LastTickDirection}");
        sb.AppendLine($"    {nameof(PrevPrice24hE4)} = {PrevPrice24hE4}");
        sb.AppendLine($"    {nameof(Price24hPcntE6)} = {Price24hPcntE6}");
        sb.AppendLine($"    {nameof(HighPrice24hE4)} = {HighPrice24hE4}");
        sb.AppendLine($"    {nameof(LowPrice24hE4)} = {LowPrice24hE4}");
        sb.AppendLine($"    {nameof(PrevPrice1hE4)} = {PrevPrice1hE4}");
        sb.AppendLine($"    {nameof(Price1hPcntE6)} = {Price1hPcntE6}");
        sb.AppendLine($"    {nameof(MarkPriceE4)} = {MarkPriceE4}");
        sb.AppendLine($"    {nameof(IndexPriceE4)} = {IndexPriceE4}");
        sb.AppendLine($"    {nameof(OpenInterest)} = {OpenInterest}");
        sb.AppendLine($"    {nameof(OpenValueE8)} = {OpenValueE8}");
        sb.AppendLine($"    {nameof(TotalTurnoverE8)} = {TotalTurnoverE8}");
        sb.AppendLine($"    {nameof(Turnover24hE8)} = {Turnover24hE8}");
        sb.AppendLine($"    {nameof(TotalVolume)} = {TotalVolume}");
        sb.AppendLine($"    {nameof(Volume24h)} = {Volume24h}");
        sb.AppendLine($"    {nameof(FundingRateE6)} = {FundingRateE6}");
        sb.AppendLine($"    {nameof(PredictedFundingRateE6)} = {PredictedFundingRateE6}");
        sb.AppendLine($"    {nameof(CrossSeq)} = {CrossSeq}");
        sb.AppendLine($"    {nameof(CreatedAt)} = {CreatedAt}");
        sb.AppendLine($"    {nameof(UpdatedAt)} = {UpdatedAt}");
        sb.AppendLine($"    {nameof(NextFundingTime)} = {NextFundingTime}");
        sb.AppendLine($"    {nameof(CountdownHour)} = {CountdownHour}");
        sb.AppendLine();
        return sb.ToString();
    }
}
