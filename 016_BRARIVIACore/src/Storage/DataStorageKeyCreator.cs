/*
 * Builds DataStorageKey values from a contract plus an optional date and an optional extra key
 * string, as an ordered array of parts. With GroupByExchange off, every contract gets a flat key
 * led by its contract code and exchange code joined by an underscore. With it on, the contract
 * type picks an exchange/contract layout or, for futures, an exchange/instrument/contract layout.
 * Characters invalid in file names or paths are stripped from codes taken from the contract, the
 * date is written as yyyy-MM-dd, and the extra key is appended unchanged. TwoDigitYearCode affects
 * only futures keys.
 */
namespace BRARIVIA.Core.Storage;

using System;
using System.IO;
using System.Text.RegularExpressions;
using static BRARIVIA.Core.Models.InstrumentTypes;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage.DataStorage;
using Utils.Common;

public class DataStorageKeyCreator : IDataStorageKeyCreator
{
    private readonly Regex invalidCharsRegex;
    private bool groupByExchange;
    private bool twoDigitYearCode;

    public DataStorageKeyCreator()
    {
        // Both invalid-character sets are escaped into one character class, so a single Replace
        // call strips any of them; the regex is compiled once per instance.
        var invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
        invalidCharsRegex = new Regex("[" + Regex.Escape(invalidChars) + "]", RegexOptions.Compiled);
    }

    /// <summary>
    /// The key builders write the same pattern as a literal, so changing this value alone does not
    /// change the keys.
    /// </summary>
    public string DateFormat => "yyyy-MM-dd";

    /// <summary>
    /// Read on each CreateKey call; false selects the flat layout whatever the contract type.
    /// </summary>
    public bool GroupByExchange
    {
        get => this.groupByExchange;

        set => this.groupByExchange = value;
    }

    /// <summary>
    /// Consulted only by CreateFuturesKeyParts, and only for contracts that have an expiration.
    /// </summary>
    public bool TwoDigitYearCode
    {
        get => this.twoDigitYearCode;

        set => this.twoDigitYearCode = value;
    }

    public DataStorageKey GetKey(Contract contract) => CreateKey(contract);

    public DataStorageKey GetKey(Contract contract, string key) => CreateKey(contract, key: key);

    /// <summary>
    /// The overloads differ only in which of date and key they pass on; a null key is treated as
    /// absent.
    /// </summary>
    public DataStorageKey GetKey(Contract contract, DateTime date, string key) => CreateKey(contract, date, key);

    private DataStorageKey CreateKey(Contract contract, DateTime? date = null, string? key = null)
    {
        // The flat layout is checked first, so Forex and unlisted types still get a key here and
        // are rejected only when grouping is on.
        if (!GroupByExchange)
        {
            return CreateFlatKeyParts(contract, date, key).ToDataStorageKey();
        }

        switch (contract.Type)
        {
            // Futures get an extra level so each contract sits under its underlying instrument's
            // code.
            case UsFutures:
            case RusFutures:
                return CreateFuturesKeyParts(contract, date, key).ToDataStorageKey();

            case UsStocks:
            case RusStocks:
            case RusCurrency:
            case Crypto:
            case CryptoFutures:
            case EuStocks:
            case Indexes:
            case RusPerpetualFutures:
                return CreateExchangeKeyParts(contract, date, key).ToDataStorageKey();

            // Forex and any type not listed above throw ArgumentOutOfRangeException.
            default:
            case Forex:
                throw new ArgumentOutOfRangeException(
                    paramName: nameof(contract),
                    actualValue: contract.Type,
                    message: "Contract wasn't supported");
        }
    }

    /// <summary>
    /// Returns one to three parts: contract name, then the date if present, then the key if
    /// present. For example, code AB1 on exchange EX with date 2024-03-01 and key trades gives
    /// [AB1_EX, 2024-03-01, trades].
    /// </summary>
    private string[] CreateFlatKeyParts(Contract contract, DateTime? date, string? key)
    {
        if (!date.HasValue)
        {
            if (key == null)
            {
                return new[]
                {
                    GetContractName(contract),
                };
            }

            return new[]
            {
                GetContractName(contract),
                key,
            };
        }

        if (key == null)
        {
            return new[]
            {
                GetContractName(contract),
                date.Value.ToString("yyyy-MM-dd"),
            };
        }

        return new[]
        {
            GetContractName(contract),
            date.Value.ToString("yyyy-MM-dd"),
            key,
        };
    }

    /// <summary>
    /// Keeps the flat ordering but splits exchange code and contract code into separate leading
    /// parts, each sanitized on its own, giving two to four parts.
    /// </summary>
    private string[] CreateExchangeKeyParts(Contract contract, DateTime? date, string? key)
    {
        var exchangeCode = this.invalidCharsRegex.Replace(contract.Instrument.Exchange.Code, string.Empty);
        var instrumentCode = this.invalidCharsRegex.Replace(contract.Code, string.Empty);

        if (!date.HasValue)
        {
            if (key == null)
            {
                return new[]
                {
                    exchangeCode,
                    instrumentCode,
                };
            }

            return new[]
            {
                exchangeCode,
                instrumentCode,
                key,
            };
        }

        if (key == null)
        {
            return new[]
            {
                exchangeCode,
                instrumentCode,
                date.Value.ToString("yyyy-MM-dd"),
            };
        }

        return new[]
        {
            exchangeCode,
            instrumentCode,
            date.Value.ToString("yyyy-MM-dd"),
            key,
        };
    }

    /// <summary>
    /// Returns three to five parts: exchange code, the underlying instrument's code, the contract's
    /// own code, then the optional date and key.
    /// </summary>
    private string[] CreateFuturesKeyParts(Contract contract, DateTime? date, string? key)
    {
        var exchangeCode = this.invalidCharsRegex.Replace(contract.Instrument.Exchange.Code, string.Empty);
        var instrumentCode = this.invalidCharsRegex.Replace(contract.Instrument.Code, string.Empty);
        var code = this.invalidCharsRegex.Replace(contract.Code, string.Empty);

        // The value parsed from yearDigit starts as year 2000 plus that digit and steps up by ten
        // until it reaches the expiration year. Digit 5 with expiration 2035 goes 2005, 2015,
        // 2025, 2035 and yields suffix 35.
        if (TwoDigitYearCode)
        {
            if (contract.Expiration.HasValue)
            {
                var expiration = contract.Expiration.Value;
                var (baseCode, symbolLetter, yearDigit) = code.ToSecurityCodeInfo();

                var shortFormatYear = yearDigit.ToInt32()
                    ?.Let(y => 2000 + y);

                // If the digit does not parse, the start is 0 and the loop still climbs in tens,
                // so expiration 2025 ends at 2030 and gives suffix 30.
                var shortFormatYearValue = shortFormatYear ?? default;

                while (shortFormatYearValue < expiration.Year)
                {
                    shortFormatYearValue += 10;
                }

                // The code is rebuilt from its sanitized pieces, so no further Replace call is
                // needed here.
                code = $"{baseCode}{symbolLetter}{shortFormatYearValue - 2000}";
            }
        }

        if (!date.HasValue)
        {
            if (key == null)
            {
                return new[]
                {
                    exchangeCode,
                    instrumentCode,
                    code,
                };
            }

            return new[]
            {
                exchangeCode,
                instrumentCode,
                code,
                key,
            };
        }

        if (key == null)
        {
            return new[]
            {
                exchangeCode,
                instrumentCode,
                code,
                date.Value.ToString("yyyy-MM-dd"),
            };
        }

        return new[]
        {
            exchangeCode,
            instrumentCode,
            code,
            date.Value.ToString("yyyy-MM-dd"),
            key,
        };
    }

    /// <summary>
    /// The exchange code follows an underscore, and invalid characters are stripped from the
    /// combined string; the underscore itself survives.
    /// </summary>
    private string GetContractName(Contract contract)
    {
        var value = contract.Code + "_" + contract.Instrument.Exchange.Code;
        return this.invalidCharsRegex.Replace(value, string.Empty);
    }
}
