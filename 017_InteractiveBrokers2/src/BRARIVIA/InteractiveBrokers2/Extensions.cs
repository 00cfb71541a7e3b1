/*
 * Turns instrument descriptions from the data-feed layer into IBApi Contract objects, and converts
 * a few raw IBApi values into feed types. GetContract is the main path. It fills in the security
 * type and, for crypto, currency and symbol. For futures it splits the code into a root and a
 * two-character month-and-year suffix, then looks up the root in the FutureSettings table. That
 * table may rebuild the local symbol using MonthCodes. ContractForRequest trims an existing
 * contract down to the fields used in a request. Both lookup tables are static, read-only after
 * type initialization, and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using OBVENO.DataFeedsCore;

using IBApi;

namespace BRARIVIA.InteractiveBrokers2;

/// <summary>
/// Holds stateless extension methods. The only shared state is the two dictionaries, and nothing
/// here writes to them after they are built.
/// </summary>
public static class Extensions
{
    #region Static and constants

    /// <summary>
    /// Maps the single month-letter character of a future code to a resolved string, which is used
    /// in the rebuilt local symbol. Only these twelve characters are keys, so the indexer lookup in
    /// GetContract throws KeyNotFoundException for any other letter.
    /// </summary>
    private static readonly Dictionary<char, string> MonthCodes = new() {
        {'F', ResourceLoader.ResolveString(1526881610)},
        {'G', ResourceLoader.ResolveString(1526881616)},
        {'H', ResourceLoader.ResolveString(1526881630)},
        {'J', ResourceLoader.ResolveString(1526881636)},
        {'K', ResourceLoader.ResolveString(1526881650)},
        {'M', ResourceLoader.ResolveString(1526881656)},
        {'N', ResourceLoader.ResolveString(1526881542)},
        {'Q', ResourceLoader.ResolveString(1526881548)},
        {'U', ResourceLoader.ResolveString(1526881562)},
        {'V', ResourceLoader.ResolveString(1526881568)},
        {'X', ResourceLoader.ResolveString(1526881582)},
        {'Z', ResourceLoader.ResolveString(1526881588)}
    };

    /// <summary>
    /// Keyed by a future's root symbol, which is the code without its last two characters. First
    /// becomes Contract.Symbol, Second becomes Contract.Exchange, and a non-empty Third makes
    /// GetContract rebuild LocalSymbol from Third plus month and year. An empty First or Second is
    /// copied as an empty string. The collection initializer calls Add, so two keys that resolve to
    /// the same string would throw when the type initializes.
    /// </summary>
    private static readonly Dictionary<string, StringTriple> FutureSettings = new() {
        {ResourceLoader.ResolveString(1526881730), new(ResourceLoader.ResolveString(1526881739), ResourceLoader.ResolveString(1526881745), string.Empty)},
        {ResourceLoader.ResolveString(1526881759), new(ResourceLoader.ResolveString(1526881759), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526881764), new(ResourceLoader.ResolveString(1526881778), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526881784), new(ResourceLoader.ResolveString(1526881784), string.Empty, string.Empty)},

        {ResourceLoader.ResolveString(1526881665), new(ResourceLoader.ResolveString(1526881678), ResourceLoader.ResolveString(1526881745), string.Empty)},
        {ResourceLoader.ResolveString(1526881684), new(ResourceLoader.ResolveString(1526881684), ResourceLoader.ResolveString(1526881745), string.Empty)},
        {ResourceLoader.ResolveString(1526881698), new(ResourceLoader.ResolveString(1526881698), ResourceLoader.ResolveString(1526881745), string.Empty)},
        {ResourceLoader.ResolveString(1526881704), new(ResourceLoader.ResolveString(1526881713), ResourceLoader.ResolveString(1526881745), string.Empty)},

        {ResourceLoader.ResolveString(1526881727), new(ResourceLoader.ResolveString(1526881348), ResourceLoader.ResolveString(1526881745), string.Empty)},
        {ResourceLoader.ResolveString(1526881362), new(ResourceLoader.ResolveString(1526881371), ResourceLoader.ResolveString(1526881745), string.Empty)},
        {ResourceLoader.ResolveString(1526881377), new(ResourceLoader.ResolveString(1526881390), ResourceLoader.ResolveString(1526881745), string.Empty)},
        {ResourceLoader.ResolveString(1526881396), new(ResourceLoader.ResolveString(1526881405), ResourceLoader.ResolveString(1526881745), string.Empty)},

        {ResourceLoader.ResolveString(1526881291), new(ResourceLoader.ResolveString(1526881296), ResourceLoader.ResolveString(1526881745), string.Empty)},
        {ResourceLoader.ResolveString(1526881310), new(ResourceLoader.ResolveString(1526881319), ResourceLoader.ResolveString(1526881745), string.Empty)},
        {ResourceLoader.ResolveString(1526881325), new(ResourceLoader.ResolveString(1526881338), ResourceLoader.ResolveString(1526881745), string.Empty)},

        {ResourceLoader.ResolveString(1526881472), new(ResourceLoader.ResolveString(1526881472), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526881481), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526881481))},
        {ResourceLoader.ResolveString(1526881492), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526881492))},
        {ResourceLoader.ResolveString(1526881507), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526881507))},
        {ResourceLoader.ResolveString(1526881518), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526881518))},
        {ResourceLoader.ResolveString(1526881525), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526881525))},
        {ResourceLoader.ResolveString(1526881408), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526881408))},
        {ResourceLoader.ResolveString(1526881423), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526881423))},
        {ResourceLoader.ResolveString(1526881434), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526881434))},
        {ResourceLoader.ResolveString(1526881441), new(ResourceLoader.ResolveString(1526881455), ResourceLoader.ResolveString(1526881745), string.Empty)},
        {ResourceLoader.ResolveString(1526881466), new(ResourceLoader.ResolveString(1526881466), string.Empty, string.Empty)},

        {ResourceLoader.ResolveString(1526879043), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879048))},
        {ResourceLoader.ResolveString(1526879063), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879069))},
        {ResourceLoader.ResolveString(1526879080), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879089))},
        {ResourceLoader.ResolveString(1526879100), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526878981))},
        {ResourceLoader.ResolveString(1526878992), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879001))},
        {ResourceLoader.ResolveString(1526879012), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879021))},
        {ResourceLoader.ResolveString(1526879032), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879169))},
        {ResourceLoader.ResolveString(1526879180), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879189))},
        {ResourceLoader.ResolveString(1526879200), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879209))},
        {ResourceLoader.ResolveString(1526879220), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879229))},
        {ResourceLoader.ResolveString(1526879112), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879121))},
        {ResourceLoader.ResolveString(1526879132), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879141))},
        {ResourceLoader.ResolveString(1526879152), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526879161))},

        {ResourceLoader.ResolveString(1526878788), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526878797))},
        {ResourceLoader.ResolveString(1526878808), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526878817))},
        {ResourceLoader.ResolveString(1526878828), new(ResourceLoader.ResolveString(1526878828), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878837), new(ResourceLoader.ResolveString(1526878837), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878722), new(ResourceLoader.ResolveString(1526878722), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878731), new(ResourceLoader.ResolveString(1526878731), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878736), new(ResourceLoader.ResolveString(1526878736), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878745), new(ResourceLoader.ResolveString(1526878745), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878758), new(ResourceLoader.ResolveString(1526878758), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878767), new(ResourceLoader.ResolveString(1526878767), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878772), new(ResourceLoader.ResolveString(1526878772), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878914), new(ResourceLoader.ResolveString(1526878914), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878923), new(ResourceLoader.ResolveString(1526878923), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878929), new(ResourceLoader.ResolveString(1526878929), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878943), new(ResourceLoader.ResolveString(1526878943), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878948), new(ResourceLoader.ResolveString(1526878948), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878962), new(ResourceLoader.ResolveString(1526878962), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878971), new(ResourceLoader.ResolveString(1526878971), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878848), new(ResourceLoader.ResolveString(1526878848), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878857), new(ResourceLoader.ResolveString(1526878857), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878870), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526878879))},
        {ResourceLoader.ResolveString(1526878890), new(ResourceLoader.ResolveString(1526878890), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878899), new(ResourceLoader.ResolveString(1526878899), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878904), new(ResourceLoader.ResolveString(1526878904), string.Empty, string.Empty)},

        {ResourceLoader.ResolveString(1526878529), new(ResourceLoader.ResolveString(1526878529), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878542), new(ResourceLoader.ResolveString(1526878542), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878551), new(ResourceLoader.ResolveString(1526878551), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878556), new(ResourceLoader.ResolveString(1526878556), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878565), new(ResourceLoader.ResolveString(1526878565), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878578), new(ResourceLoader.ResolveString(1526878578), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878584), new(ResourceLoader.ResolveString(1526878584), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878470), new(ResourceLoader.ResolveString(1526878470), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878476), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526878476))},
        {ResourceLoader.ResolveString(1526878491), new(ResourceLoader.ResolveString(1526878491), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878497), new(ResourceLoader.ResolveString(1526878497), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878510), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526878519))},
        {ResourceLoader.ResolveString(1526878658), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526878667))},
        {ResourceLoader.ResolveString(1526878678), new(ResourceLoader.ResolveString(1526878687), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878692), new(ResourceLoader.ResolveString(1526878706), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878715), new(string.Empty, string.Empty, ResourceLoader.ResolveString(1526878592))},
        {ResourceLoader.ResolveString(1526878607), new(ResourceLoader.ResolveString(1526878607), ResourceLoader.ResolveString(1526878612), string.Empty)},
        {ResourceLoader.ResolveString(1526878624), new(ResourceLoader.ResolveString(1526878624), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878638), new(ResourceLoader.ResolveString(1526878638), ResourceLoader.ResolveString(1526878612), string.Empty)},
        {ResourceLoader.ResolveString(1526878647), new(ResourceLoader.ResolveString(1526878647), string.Empty, string.Empty)},
        {ResourceLoader.ResolveString(1526878653), new(ResourceLoader.ResolveString(1526878653), string.Empty, string.Empty)}
    };

    #endregion

    /// <summary>
    /// Builds a fresh Contract carrying only SecType, Currency, Symbol and LocalSymbol from the
    /// source. Any other fields the source has are not carried over.
    /// </summary>
    public static Contract ContractForRequest(this Contract contract)
    {
        var c = new Contract {
            SecType = contract.SecType,
            Currency = contract.Currency,
            Symbol = contract.Symbol,
            LocalSymbol = contract.LocalSymbol
        };

        // Exchange is copied for every SecType except one resolved string, the same one
        // GetContract assigns to crypto. Contracts of that type leave Exchange unset.
        if (c.SecType != ResourceLoader.ResolveString(1526878283))
            c.Exchange = contract.Exchange;

        return c;
    }

    /// <summary>
    /// Fields are filled in stages, and later stages overwrite earlier ones. LocalSymbol is always
    /// the raw code unless the futures branch rebuilds it. Symbol and Exchange are set only in the
    /// crypto and futures branches. For other types, Symbol and Exchange stay at their Contract
    /// defaults.
    /// </summary>
    public static Contract GetContract(this SecurityFilter security)
    {
        var ibs = new Contract();
        // The crypto branch sets SecType, Currency and Symbol but never sets Exchange.
        if (security.Type == SecType.Crypto)
        {
            ibs.SecType = ResourceLoader.ResolveString(1526878283);
            ibs.Currency = ResourceLoader.ResolveString(1526878289);
            ibs.Symbol = security.Code;

            // For one specific exchange value, the last character of the code is dropped from
            // Symbol and a different currency replaces the default one.
            if (security.Exchange == ResourceLoader.ResolveString(1526878303))
            {
                // The range [..^1] drops the final character, so a code "ABCD" gives Symbol "ABC".
                // An empty code throws ArgumentOutOfRangeException here.
                ibs.Symbol = security.Code[..^1];
                ibs.Currency = ResourceLoader.ResolveString(1526881739);
            }
        }
        // These checks compare security.Type independently. A type matching none of Crypto, Future
        // or Options leaves SecType at its Contract default.
        if (security.Type == SecType.Future)
            ibs.SecType = ResourceLoader.ResolveString(1526878313);

        if (security.Type == SecType.Options)
            ibs.SecType = ResourceLoader.ResolveString(1526878327);

        // Set for every type. In the futures branch it is assigned the same value again and may
        // then be replaced by the rebuilt form.
        ibs.LocalSymbol = security.Code;

        var code = security.Code;

        if (security.Type == SecType.Future)
        {
            ibs.LocalSymbol = code;
            // The root is everything except the last two characters, which are read below as a
            // month letter and a digit. Codes shorter than two characters throw
            // ArgumentOutOfRangeException.
            var sym = code[..^2];

            // The key is looked up twice, once by ContainsKey and once by the indexer. Roots not
            // in the table fall through to the raw-code branch.
            if (FutureSettings.ContainsKey(sym))
            {
                var futSettings = FutureSettings[sym];

                ibs.Symbol = futSettings.First;
                ibs.Exchange = futSettings.Second;

                // Only entries with a non-empty Third get a rebuilt LocalSymbol. All other known
                // roots keep the raw code as LocalSymbol.
                if (futSettings.Third != string.Empty)
                {
                    // code[^2] is the second-to-last character. It must be one of the twelve
                    // MonthCodes keys, or the indexer throws.
                    string month = MonthCodes[code[^2]];
                    // The last character must be a decimal digit, or Convert.ToInt32 throws
                    // FormatException. A code ending "Z4" gives 20 + 4 = 24, and one ending "H9"
                    // gives 29, so only the range 20 to 29 can be produced.
                    int firstSym = 20 + Convert.ToInt32(code[^1].ToString());
                    // Joins Third, month and number with the same resolved separator between each
                    // part. For a code ending "Z4" this gives Third, separator, MonthCodes['Z'],
                    // separator, "24".
                    ibs.LocalSymbol = $"{futSettings.Third}{ResourceLoader.ResolveString(1526878210)}{month}{ResourceLoader.ResolveString(1526878210)}{firstSym}";

                }
            }
            else
            {
                // Unknown roots use the whole code, suffix included, as Symbol and take the
                // exchange from the filter as-is.
                ibs.Symbol = code;
                ibs.Exchange = security.Exchange;
            }

        }

        return ibs;
    }

    /// <summary>
    /// Convert.ToDecimal throws OverflowException for NaN, infinities, or magnitudes beyond the
    /// decimal range. The culture argument has no effect on a double-to-decimal conversion.
    /// </summary>
    public static decimal ToDecimal(this double value)
    {
        return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
    }

    public static MarketDataType ToDataType(this int side)
    {
        // Only the value 1 maps to Bid. Every other value, including 0 and negatives, maps to Ask.
        return side == 1 ? MarketDataType.Bid : MarketDataType.Ask;
    }
}
