/*
 * Extension helpers for charting instruments: building a security filter from an instrument,
 * parsing futures symbols into a month label and expiry date, waiting for workspace instruments to
 * become ready, formatting prices, and reading contract identifiers from settings.
 * CreateSecurityFilter relies on the private GetBaseCode and GetBaseExchange to remap names and
 * exchanges. ValidateWorkspacePanelsAsync resolves each panel's contract to an instrument and
 * flags panels whose instrument is missing. After the caller confirms, it awaits
 * WhenAllInstrumentsReadyAsync, which attaches a candle listener per instrument with a one-minute
 * timeout. The identifier helpers prefer the ContractIdentifier field and fall back to the numeric
 * ContractId.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using DevExpress.Xpf.Grid.Native;
using BRARIVIA.Core;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Connectors;
using BRARIVIA.Platform.Settings.Instruments;
using BRARIVIA.Sbe;
using Utils.Common;
using Utils.Common.Logging;

internal static class InstrumentExtensions2
{
    #region Contract

    /// <summary>
    /// Maps a futures month letter to an English month abbreviation; ParseFuturesSymbol uses it for
    /// the label, and a letter that is not a key throws KeyNotFoundException, which that method
    /// catches.
    /// </summary>
    private static readonly Dictionary<string, string> monthByScaleSymbol = new Dictionary<string, string>
    {
        {"H",         "Mar"   },
        {"M",         "Jun"   },
        {"U",         "Sep"   },
        {"Z",         "Dec"   },
        {"F",         "Jan"   },
        {"G",         "Feb"   },
        {"J",         "Apr"   },
        {"K",         "May"   },
        {"N",         "Jul"   },
        {"Q",         "Aug"   },
        {"V",         "Oct"   },
        {"X",         "Nov"   }
    };

    /// <summary>
    /// Maps the same month letters to month numbers 1–12; ParseFuturesSymbol uses it to build the
    /// expiry date.
    /// </summary>
    private static readonly Dictionary<string, int> monthNumberByScaleSymbol = new Dictionary<string, int>
    {
        {"H",         3       },
        {"M",         6       },
        {"U",         9       },
        {"Z",         12      },
        {"F",         1       },
        {"G",         2       },
        {"J",         4       },
        {"K",         5       },
        {"N",         7       },
        {"Q",         8       },
        {"V",         10      },
        {"X",         11      },
    };

    /// <summary>
    /// Returns null when no settings exist for the portfolio, otherwise whether they are
    /// SbeConnectorSettings or ObvenoSimConnectorSettings; both paths log the account id, and the
    /// second also logs the settings type.
    /// </summary>
    public static bool? IsSbeOrSimConnector(this IDataFeedSession session, Portfolio portfolio)
    {
        var settings = session.GetSettings(portfolio);
        if (settings is null)
        {
            LoggerHelper.LogInfo(portfolio, EmbeddedStringLoader.Lookup(1805350425), portfolio?.AccountID);
            return null;
        }

        LoggerHelper.LogInfo(portfolio, EmbeddedStringLoader.Lookup(1805350601), portfolio?.AccountID, settings.GetType());
        return settings is SbeConnectorSettings || settings is ObvenoSimConnectorSettings;
    }

    public static bool HasRussianInstrumentFlag(this InstrumentFeed instrument)
    {
        // A null instrument or a null flag both give false, so callers get a plain bool.
        var tmp = instrument?.IsRussianInstrument;
        return tmp == true;
    }

    /// <summary>
    /// Создание SecurityFilter по инструменту
    /// </summary>
    public static SecurityFilter CreateSecurityFilter(this InstrumentFeed instrument, IDataFeedConnector connector)
    {
        // Code and Exchange come from the private remapping helpers below, not directly from the
        // instrument; the contract is fetched three times and must have an instrument with an
        // exchange.
        var filter = new SecurityFilter
        {
            Code = instrument.GetBaseCode(),
            Exchange = instrument.GetBaseExchange(),
            Type = instrument.SecurityType,
            ContractId = instrument.GetContract().Id,
            ContractCode = instrument.GetContract().Code,
            ContractExchange = instrument.GetContract().Instrument.Exchange.Code
        };
        return filter;
    }

    /// <summary>
    /// Returns a four-element array by position: the rewritten symbol, a "Mon-YYYY" label, the
    /// exchange or root, and the expiry date. Defaults are the source, two empty strings and
    /// DateTime.MinValue, and any parse failure returns whatever was set before it.
    /// </summary>
    public static object[] ParseFuturesSymbol(this string source, SymbolType type)
    {
        string lastOrDefault = string.Empty;
        int lastMonth;
        string resultString = source;
        var resultDate = DateTime.MinValue;
        var exchange = string.Empty;

        try
        {
            // Symbols with " :: ", and currency or bitcoin types, skip month parsing and use the
            // else branch.
            if (source.IndexOf(" :: ", StringComparison.Ordinal) == -1 && type != SymbolType.Currency && type != SymbolType.Bitcoins)
            {
                string str = string.Empty;
                // For the dashed form, the two characters five from the end give the month and the
                // last character gives the year digit; the character before the month is dropped.
                // Example "NDX 06-20": month 06 gives M, year digit 0 gives "M0", root "NDX"
                // becomes "NAS100", and the result is "NAS100M0".
                if (source.IndexOf("-20", StringComparison.Ordinal) != -1)
                {
                    lastMonth = Convert.ToInt32(source.Substring(source.Length - 5, 2));
                    switch (lastMonth)
                    {
                        case 1:
                            str = "F";
                            break;
                        case 2:
                            str = "G";
                            break;
                        case 3:
                            str = "H";
                            break;
                        case 4:
                            str = "J";
                            break;
                        case 5:
                            str = "K";
                            break;
                        case 6:
                            str = "M";
                            break;
                        case 7:
                            str = "N";
                            break;
                        case 8:
                            str = "Q";
                            break;
                        case 9:
                            str = "U";
                            break;
                        case 10:
                            str = "V";
                            break;
                        case 11:
                            str = "X";
                            break;
                        case 12:
                            str = "Z";
                            break;
                    }

                    // A month outside 1–12 leaves str without a letter, so str[1] further down
                    // throws. The exception is caught, and resultString keeps the rewritten value.
                    lastMonth = Convert.ToInt32(source[source.Length - 1].ToString(CultureInfo.InvariantCulture));
                    str += lastMonth.ToString(CultureInfo.InvariantCulture);
                    exchange = source.Substring(0, source.Length - 6);
                    if (exchange == "NDX")
                    {
                        exchange = "NAS100";
                    }

                    if (exchange == "MDXE")
                    {
                        exchange = "Z";
                    }

                    resultString = exchange + str;
                }
                else
                {
                    // Without a dash, the last two characters are taken as month letter and year
                    // digit. For example, "ESZ3" gives "Z3".
                    str = source.Substring(source.Length - 2);
                }


                if (str != string.Empty)
                {
                    var beginMonthSymbol = str[0].ToString(CultureInfo.InvariantCulture);
                    lastMonth = Convert.ToInt32(str[1].ToString(CultureInfo.InvariantCulture));
                    // The year is 2010 plus one digit, so only 2010–2019 can come out. "Z3" gives
                    // "Dec-2013" and a date of 2013-12-28.
                    lastOrDefault = monthByScaleSymbol[beginMonthSymbol] + "-" + (2010 + lastMonth).ToString(CultureInfo.InvariantCulture);
                    resultDate = new DateTime(2010 + lastMonth, monthNumberByScaleSymbol[beginMonthSymbol], 28);

                    // For US futures after 2018-06-01, the fixed day 28 is replaced by the result
                    // of GetDayInMonth with Thursday and 3.
                    if (type == SymbolType.USFutures && resultDate > new DateTime(2018, 6, 1))
                    {
                        resultDate = resultDate.GetDayInMonth(DayOfWeek.Thursday, 3);
                    }
                }
            }
            else
            {
                // The two "_ctr" names map back to plain pairs and also fill the exchange slot.
                // GetBaseCode applies the reverse mapping.
                resultString = source.Replace(" :: ", string.Empty);
                if (resultString == "EURUSD_ctr")
                {
                    resultString = exchange = "EURUSD";
                }

                if (resultString == "GBPUSD_ctr")
                {
                    resultString = exchange = "GBPUSD";
                }
            }
        }
        catch (Exception e)
        {
            // Errors are logged at debug level and never rethrown, so the array is always
            // returned.
            LoggerHelper.LogDebug(string.Empty, e.Message);
        }

        return new object[] {resultString, lastOrDefault, exchange, resultDate};
    }

    public static bool IsRollingContractSymbol(this string symbol)
    {
        // True only for exact matches with six fixed looked-up names.
        return symbol == EmbeddedStringLoader.Lookup(1805350712)
               || symbol == EmbeddedStringLoader.Lookup(1805350657)
               || symbol == EmbeddedStringLoader.Lookup(1805350670)
               || symbol == EmbeddedStringLoader.Lookup(1805350679)
               || symbol == EmbeddedStringLoader.Lookup(1805350684)
               || symbol == EmbeddedStringLoader.Lookup(1805350885);
    }

    /// <summary>
    /// Builds a format string: "N", then one looked-up piece per decimal, then a closing piece.
    /// Zero or negative decimals add no repeated pieces.
    /// </summary>
    public static string ToIndentString(this int decimals)
    {
        var res = "N";
        for (var i = 0; i < decimals; i++)
        {
            res += EmbeddedStringLoader.Lookup(1805328095);
        }

        res += EmbeddedStringLoader.Lookup(1805330435);
        return res;
    }

    private static string GetBaseExchange(this InstrumentFeed instrument)
    {
        // Four exchange codes are remapped first, regardless of whether the instrument is Russian.
        if (instrument.ExchangeCodeMapped() == EmbeddedStringLoader.Lookup(1805350853))
            return EmbeddedStringLoader.Lookup(1805350827);

        if (instrument.ExchangeCodeMapped() == EmbeddedStringLoader.Lookup(1805350833))
            return EmbeddedStringLoader.Lookup(1805350804);

        if (instrument.ExchangeCodeMapped() == EmbeddedStringLoader.Lookup(1805348960))
            return EmbeddedStringLoader.Lookup(1805348985);

        if (instrument.ExchangeCodeMapped() == EmbeddedStringLoader.Lookup(1805348933))
            return EmbeddedStringLoader.Lookup(1805348902);

        // Non-Russian instruments keep their mapped exchange. For Russian ones, US futures and
        // options, then currencies and three named pairs, get fixed exchanges, and anything else
        // keeps the mapped code.
        if (!instrument.IsRussianInstrument)
            return instrument.ExchangeCodeMapped();

        if (instrument.Type == SymbolType.USFutures || instrument.Type == SymbolType.Option)
            return EmbeddedStringLoader.Lookup(1805348909);

        if (instrument.Type == SymbolType.Currency || instrument.Name == "EURUSD" || instrument.Name == "GBPUSD"
            || instrument.Name == EmbeddedStringLoader.Lookup(1805348926))
            return EmbeddedStringLoader.Lookup(1805348877);

        return instrument.ExchangeCodeMapped();
    }

    private static string GetBaseCode(this InstrumentFeed instrument)
    {
        // code is the trimmed name cut at the first separator. Only the crypto branch returns it;
        // the final replacement works on the full name.
        var name = instrument.Name.Trim();
        var index = name.IndexOf(EmbeddedStringLoader.Lookup(1805348888), StringComparison.Ordinal);
        var code = name.Substring(0, index > -1 ? index : name.Length);

        if (instrument.IsCrypto)
            return code;

        if (instrument.Type == SymbolType.USStocks || instrument.Type == SymbolType.USFutures)
        {
            // With unique names enabled, US stocks and futures take the current contract's code
            // from the provider. If none is found, an error is logged and the name-based code is
            // used instead.
            if (instrument.IsUniqueNameEnabled())
            {
                var contract = instrument.Resolve<IInstrumentsProvider>().TryGetCurrentContract(instrument.GetContract().Identifier);
                if (contract != null)
                    return contract.Code;

                LoggerHelper.LogError(instrument, EmbeddedStringLoader.Lookup(1805349088), instrument);
            }
        }

        var result = name.Replace(EmbeddedStringLoader.Lookup(1805349070), EmbeddedStringLoader.Lookup(1805349083));
        // Adds the "_ctr" suffix that ParseFuturesSymbol strips back off.
        if (result == "EURUSD")
            result = "EURUSD_ctr";

        if (result == "GBPUSD")
            result = "GBPUSD_ctr";

        return result;
    }
    #endregion

    #region Workspace

    public static Task WhenAllInstrumentsReadyAsync(this IEnumerable<InstrumentFeed> instruments, HistoryMarketDataSource source)
    {
        // Starts one wait per instrument and completes when all have finished. Each wait swallows
        // its own errors and timeouts, so the combined task only signals completion; outcomes
        // appear only in logs.
        return Task.WhenAll(instruments.Select(instrument => WaitInstrumentReadyAsync(instrument, source)).ToArray());
    }

    private static async Task<bool> WaitInstrumentReadyAsync(InstrumentFeed instrument, HistoryMarketDataSource source)
    {
        // Completed with true by the first candle callback, or canceled after one minute.
        var tcs = new TaskCompletionSource<bool>();
        try
        {
            LoggerHelper.LogInfo(instrument, "Запуск задача на ожидания завершения операции сохранения инструмента");
            using var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(TimeSpan.FromMinutes(1)); // ожидаем сохранения инструмента максимум одну минуту

            // The listener is attached before subscribing, so a callback raised during
            // subscription is not missed.
            instrument.AddCandleListener(OnInstrumentReady);
            source.SubscribeInstrument(instrument);
            // The registration is declared after the token source, so it is disposed first. A
            // timeout makes the await throw OperationCanceledException, which maps to false.
            using var s = cancellationToken.Register(() => tcs.TrySetCanceled(cancellationToken));
            return await tcs.Task;
        }
        catch (OperationCanceledException)
        {
            LoggerHelper.LogWarn(instrument, "Сохранение инструмента было отменено по таймауту");
            return false;
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(instrument, "Ошибка во время ожидания сохранения инструмента", e, true);
            return false;
        }
        finally
        {
            // Runs on every path, so a timed-out or failed wait leaves no listener attached.
            instrument.RemoveCandleListener(OnInstrumentReady);
        }

        void OnInstrumentReady()
        {
            LoggerHelper.LogInfo(instrument, "Сохранение инструмента прошло успешно");
            // Detaches itself at once, so further candles do nothing; TrySetResult also ignores
            // repeats.
            instrument.RemoveCandleListener(OnInstrumentReady);
            tcs.TrySetResult(true);
        }
    }

    public static async Task<bool> ValidateWorkspacePanelsAsync(this WorkspaceSettings settings, HistoryMarketDataSource source,
        Func<bool, bool> isNeedCurrentMessageAsk)
    {
        // Pairs each panel that has a contract id with its instrument. Panels whose instrument is
        // not found are flagged as skipped and left out of the pairs, and ToArray forces the lazy
        // query so these flags are set before the check below.
        var panelAndInstruments = settings.Panels.SelectMany(panel =>
        {
            if (panel.Parameter is not IContractSettings contractSettings)
                return Enumerable.Empty<Tuple<InstrumentFeed, PanelSettings>>();

            var id = contractSettings.GetContractIdentifier();
            if (id is null)
                return Enumerable.Empty<Tuple<InstrumentFeed, PanelSettings>>();

            var instrument = source.FindInstrumentByIdentifier(id.Value);

            if (instrument is null)
            {
                panel.SkipOnLoad = true;
                panel.SkipLoadType = SkipLoadTypes.MissingInstrument;
                return Enumerable.Empty<Tuple<InstrumentFeed, PanelSettings>>();
            }

            return new[] {new Tuple<InstrumentFeed, PanelSettings>(instrument, panel)};
        }).Distinct(new AnonymousEqualityComparer<Tuple<InstrumentFeed, PanelSettings>>(
            (first, next) => first.Item1.GetContract().Id == next.Item1.GetContract().Id,
            x => x.Item1.GetContract().Id.GetHashCode()
        )).ToArray();

        // Checks the collected pairs for panels already flagged to skip. The callback is told
        // whether all of them are skipped, and a false answer aborts loading with false.
        if (panelAndInstruments.Any(x => x.Item2.SkipOnLoad))
        {
            if (!isNeedCurrentMessageAsk(panelAndInstruments.All(x => x.Item2.SkipOnLoad)))
                return false;
        }

        // Waits only for instruments that are not yet initialized. This returns true even if some
        // waits time out.
        await panelAndInstruments.Select(x => x.Item1)
            .Where(i => i is not null && !i.IsInitialized()).WhenAllInstrumentsReadyAsync(source);
        return true;
    }

    public static InstrumentFeed FindInstrumentByContractId(this HistoryMarketDataSource source, long contractId)
    {
        // Returns the first match, or null when no instrument has that contract id.
        return source.Instruments.FirstOrDefault(instrument => instrument.GetContract().Id == contractId);
    }

    #endregion

    #region Title

    public static decimal? TicksToPrice(this InstrumentFeed instr, decimal? ticks)
    {
        // Null ticks give null; otherwise ticks times TickSize, so 4 ticks at 0.25 give 1.00.
        if (!ticks.HasValue)
            return null;
        return ticks * (decimal)instr.TickSize;
    }

    /// <summary>
    /// Получение строки цены инструмента с учетом тика
    /// </summary>
    public static string FormatPrice(this InstrumentFeed instr, decimal? value)
    {
        if (!value.HasValue)
            return null;
        var val = value.Value;
        // Default mode prints the whole part and the fraction in 320ths as three digits. For
        // example, 101.5 gives 101 and truncate(0.5×320)=160, which prints "101-160".
        if (instr.IsDefaultMode())
        {
            var preValue = Math.Truncate(val);
            var postValue = Math.Truncate((val - preValue) * 320);
            return Math.Truncate(val).ToInvariantString() + "-" + postValue.ToInvariantString("000");
        }

        return string.Format(CultureInfo.InvariantCulture, instr.DigitsFormat(), val);
    }

    public static string FormatTicksAsPrice(this InstrumentFeed instrument, decimal? value)
    {
        // A null value passes through both steps and yields null.
        var price = instrument.TicksToPrice(value);
        return instrument.FormatPrice(price);
    }

    public static bool IsOuterContract(this InstrumentFeed instrument)
    {
        return instrument.GetContract().Identifier.IsOuter();
    }

    #endregion

    public static ContractIdentifier[] GetContractIdentifiers(this WatchlistSettings settings)
    {
        // The identifier array wins; otherwise it is built from the numeric Contracts list, and
        // the result is never null.
        var id = settings.ContractIdentifiers;
        if (id == null)
        {
            id = settings.Contracts?.Select(x => new ContractIdentifier(x)).ToArray();
            id ??= Array.Empty<ContractIdentifier>();
        }

        return id;
    }

    public static ContractIdentifier? GetSelectedContractIdentifier(this WatchlistSettings settings)
    {
        // Prefers the selected identifier, falls back to the numeric selected id, and returns null
        // when both are missing.
        var selected = settings.SelectedContractIdentifier;
        if (selected != null)
            return selected.Value;

        var selectedId = settings.SelectedContractId;
        if (selectedId != null)
            return new ContractIdentifier(selectedId.Value);

        return null;
    }

    /// <summary>
    /// Получает id контракта
    /// </summary>
    public static ContractIdentifier? GetContractIdentifier(this IContractSettings settings)
    {
        // Returns null only when neither the identifier nor the numeric id is set.
        return settings.ContractIdentifier ?? (settings.ContractId != null
            ? new ContractIdentifier(settings.ContractId.Value)
            : default(ContractIdentifier?));
    }

    public static ContractIdentifier GetContractIdentifier(this FavoriteContract settings)
    {
        // Never null: when both fields are missing, an identifier is built from 0.
        return settings.ContractIdentifier ?? new ContractIdentifier(settings.ContractId ?? 0);
    }

    public static TSettings SetContractIdentifier<TSettings>(this TSettings settings, ContractIdentifier? contractId)
        where TSettings : IContractSettings
    {
        if (settings == null)
            throw new ArgumentNullException(nameof(settings));

        // Writes both fields so readers of either see the same contract; passing null clears both.
        // The same instance is returned for chaining.
        settings.ContractIdentifier = contractId;
        settings.ContractId = contractId?.ObvenoId;
        return settings;
    }
}
