/*
 * Turns a JSON array into a PositionSnapshot2, with one TickerData per element and an empty
 * balance list.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

internal sealed class ResponseParser : LazyJsonValue<PositionSnapshot2>
{
    internal override PositionSnapshot2 Deserialize(string json)
    {
        var result = new PositionSnapshot2();
        // JArray.Parse throws if the top-level JSON is not an array. An element that is not a
        // container reaches TickerData as null through the as-cast.
        result.SetEntries(JArray.Parse(json).Children().Select(o => new TickerData(o as JContainer)).ToList());
        result.SetBalances(new List<WalletBalance>());
        return result;
    }
}
