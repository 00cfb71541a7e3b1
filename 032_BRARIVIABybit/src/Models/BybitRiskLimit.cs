/*
 * Holds one risk-limit tier read from JSON through Newtonsoft.Json property names. It renders the
 * tier as a tab-indented, multi-line text block.
 */
namespace BRARIVIA.Bybit.Models;

using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Utils.Common;

public class BybitRiskLimit
{
    [JsonProperty(@"id")]
    public int Id { get; set; }

    [JsonProperty(@"symbol")]
    public string Symbol { get; set; }

    [JsonProperty(@"limit")]
    public decimal Limit { get; set; }

    [JsonProperty(@"maintain_margin")]
    public decimal MaintainMargin { get; set; }

    [JsonProperty(@"starting_margin")]
    public decimal StartingMargin { get; set; }

    /// <summary>
    /// Stays null when the JSON omits it. ToString passes it to ArrayToString without a check, so a
    /// null list goes to that extension as is.
    /// </summary>
    [JsonProperty(@"section")]
    public IList<string> Section { get; set; }

    [JsonProperty(@"is_lowest_risk")]
    public bool IsLowestRisk { get; set; }

    /// <summary>
    /// Nullable, so a missing or null JSON value stays null, and ToString prints an empty value for
    /// it.
    /// </summary>
    [JsonProperty(@"created_at")]
    public DateTime? CreatedAt { get; set; }

    [JsonProperty(@"updated_at")]
    public DateTime? UpdatedAt { get; set; }

    [JsonProperty(@"max_leverage")]
    public decimal MaxLeverage { get; set; }

    /// <inheritdoc/>
    public override string ToString()
    {
        // Each entry ends with both an explicit \n and the newline from AppendLine, so a blank
        // line separates every field in the output.
        var result = new StringBuilder(@"{");
        result.AppendLine();
        result.AppendLine($"\tId\t: {Id}\n");
        result.AppendLine($"\tSymbol\t: {Symbol}\n");
        result.AppendLine($"\tLimit\t: {Limit}\n");
        result.AppendLine($"\tMaintainMargin\t: {MaintainMargin}\n");
        result.AppendLine($"\tStartingMargin\t: {StartingMargin}\n");
        // Formatted through the ArrayToString extension instead of the list's own ToString, so the
        // items appear in the text.
        result.AppendLine($"\tSection\t: {Section.ArrayToString()}\n");
        result.AppendLine($"\tIsLowestRisk\t: {IsLowestRisk}\n");
        result.AppendLine($"\tCreatedAt\t: {CreatedAt}\n");
        result.AppendLine($"\tUpdatedAt\t: {UpdatedAt}\n");
        result.AppendLine($"\tMaxLeverage\t: {MaxLeverage}\n");
        result.AppendLine(@"}");

        return result.ToString();
    }
}
