/*
 * Extension methods that map between BRARIVIA models and OBVENO data-feed types, and that narrow
 * the time range of market data requests. A security is classified into an instrument type by its
 * security type, code suffix and exchange name, and ToSecType maps those instrument types back to
 * broad security types. Exchange settings and working-time schedules are copied field by field
 * into OBVENO objects. Request trimming is a two-level call: the account-aware overload chooses
 * whether to cut a request down to ten days and then uses the period-based overload, which
 * rewrites From in place. The class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVENO.DataFeedsCore;

using Utils.Common;
using Utils.Common.Logging;

using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;

using Exchange = BRARIVIA.Core.Models.Exchange;
using WorkingTime = BRARIVIA.Core.Models.WorkingTime;

// ReSharper disable once CheckNamespace

namespace BRARIVIA.Core
{
    /// <summary>
    /// Класс расширений, отвечающих за конвертацию.
    /// </summary>
    public static class ConvertExtensions
    {
        /// <summary>
        /// Runs <paramref name="set"/> on the value (to fill what an initializer can't) and gives the value back.
        /// </summary>
        public static T Set<T>(this T value, Action<T> set)
        {
            set(value);
            // The same instance is returned so that the fill-in step can be chained inside an
            // expression.
            return value;
        }

        /// <summary>
        /// Преобразовать в тип инструмента.
        /// </summary>
        /// <param name="security">Бумага.</param>
        /// <returns>Тип инструмента.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static InstrumentTypes ToInstrumentType(this Security security)
        {
            string underlyingCode;

            switch (security.Type)
            {
                case SecType.Stock:
                    // The code-suffix check comes before the exchange check, so a stock whose code
                    // ends in ".RU" or ".FQBR" is classed as RusCurrency whatever its exchange is.
                    if (security.Code.EndsWith(".RU") ||
                        security.Code.EndsWith(".FQBR"))
                    {
                        return InstrumentTypes.RusCurrency;
                    }

                    // Exchange names are matched exactly and case-sensitively, and any other
                    // value, including null, falls through to UsStocks.
                    switch (security.Exchange)
                    {
                        case "MOEX":
                        case "MICEX":
                        case "RTSStock":
                            return InstrumentTypes.RusStocks;
                        case "LSE":
                            return InstrumentTypes.EuStocks;
                        default:
                            return InstrumentTypes.UsStocks;
                    }
                case SecType.FORTS:
                    // A security marked as FORTS that fails IsForts is classed as a US future, and
                    // its code is never parsed.
                    if (!security.IsForts())
                    {
                        return InstrumentTypes.UsFutures;
                    }

                    // The first part of the parsed code is discarded. If either the asset or the
                    // series part is missing or blank, the contract is treated as perpetual;
                    // otherwise it is a dated Russian future.
                    var (_, asset, series) = security.Code.ToSecurityCodeInfo();

                    underlyingCode = asset;

                    if (underlyingCode.IsNullOrWhiteSpace() ||
                        series.IsNullOrWhiteSpace())
                    {
                        return InstrumentTypes.RusPerpetualFutures;
                    }

                    return InstrumentTypes.RusFutures;
                case SecType.Forex:
                    return InstrumentTypes.Forex;
                case SecType.Crypto:
                    return InstrumentTypes.Crypto;
                case SecType.CryptoDerivative:
                    return InstrumentTypes.CryptoFutures;
                case SecType.Index:
                    return InstrumentTypes.Indexes;
                default:
                    // Any security type without a branch here throws instead of getting a default
                    // instrument type.
                    throw new ArgumentOutOfRangeException(
                        nameof(security.Type),
                        security.Type,
                        null);
            }
        }

        /// <summary>
        /// Конвертировать BRARIVIA-exchange в OBVENO-exchange.
        /// </summary>
        /// <param name="exchange">Биржа.</param>
        /// <returns>Биржа в формате OBVENO.</returns>
        public static OBVENO.DataFeedsCore.Exchange ConvertToInstrumentExchange(this Exchange exchange)
        {
            var instrumentExchange = new OBVENO.DataFeedsCore.Exchange();

            // Creation goes through UpdateInstrumentExchange so that new and existing OBVENO
            // exchanges share a single field mapping.
            instrumentExchange.UpdateInstrumentExchange(exchange);

            return instrumentExchange;
        }

        /// <summary>
        /// Обновить(конвертировать) информацию об бирже.
        /// </summary>
        /// <param name="instrumentExchange">Биржа в формате OBVENO.</param>
        /// <param name="exchange">Биржа.</param>
        public static void UpdateInstrumentExchange(
            this OBVENO.DataFeedsCore.Exchange instrumentExchange,
            Exchange exchange)
        {
            instrumentExchange.Code = exchange.Code;
            instrumentExchange.Name = exchange.Name;
            instrumentExchange.ExchangeCode = exchange.ExchangeCode;
            instrumentExchange.TimeZoneInfo = exchange.TimeZoneInfo;
            instrumentExchange.ConvertTradeTimeToLocal = exchange.ConvertTradeTimeToLocal;
            instrumentExchange.Country = exchange.Country;
            instrumentExchange.FirstDayOfWeek = exchange.FirstDayOfWeek;
            // Working times are rebuilt as a new list, and the other fields are overwritten in
            // place on the existing OBVENO exchange object.
            instrumentExchange.WorkingTimes = ConvertToInstrumentWorkingTimes(exchange.WorkingTimes);
        }

        /// <summary>
        /// Конвертировать BRARIVIA-рабочие циклы в OBVENO-формат рабочих циклов.
        /// </summary>
        /// <param name="workingTimes">BRARIVIA-рабочие циклы.</param>
        /// <returns>OBVENO-рабочие циклы.</returns>
        public static List<OBVENO.DataFeedsCore.WorkingTime> ConvertToInstrumentWorkingTimes(this List<WorkingTime> workingTimes) =>
            workingTimes
                .Select(wt => new OBVENO.DataFeedsCore.WorkingTime
                    {
                        StartDay = wt.StartDay,
                        StartTime = wt.StartTime,
                        EndDay = wt.EndDay,
                        EndTime = wt.EndTime
                    }).ToList();

        /// <summary>
        /// Преобразовать в тип финансового инструмента для историчесих данных.
        /// </summary>
        /// <param name="type">Тип финансового инструмента.</param>
        /// <returns>Тип инструмента для историчеких данных.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static SecType ToSecType(this InstrumentTypes type)
        {
            // Every security type that ToInstrumentType handles comes back unchanged here; for
            // example, FORTS can become RusFutures, RusPerpetualFutures or UsFutures, and each of
            // those maps back to FORTS. Unknown, which ToInstrumentType never produces, is treated
            // as Stock.
            switch (type)
            {
                case InstrumentTypes.Unknown:
                case InstrumentTypes.UsStocks:
                case InstrumentTypes.RusStocks:
                case InstrumentTypes.RusCurrency:
                case InstrumentTypes.EuStocks:
                    return SecType.Stock;
                case InstrumentTypes.UsFutures:
                case InstrumentTypes.RusFutures:
                case InstrumentTypes.RusPerpetualFutures:
                    return SecType.FORTS;
                case InstrumentTypes.Forex:
                    return SecType.Forex;
                case InstrumentTypes.Crypto:
                    return SecType.Crypto;
                case InstrumentTypes.CryptoFutures:
                    return SecType.CryptoDerivative;
                case InstrumentTypes.Indexes:
                    return SecType.Index;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Преобразовать H, M, U, Z - код срока исполнения фьючерса в месяц.
        /// </summary>
        /// <param name="code">Код срока исполнения фьючерса.</param>
        /// <returns>Месяц.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static int ToMonth(this string code)
        {
            // Only a single upper-case letter from this set is accepted; lower-case letters,
            // longer strings and null all throw.
            switch (code)
            {
                case "F": return 01; // January
                case "G": return 02; // February
                case "H": return 03; // March
                case "J": return 04; // April
                case "K": return 05; // May
                case "M": return 06; // June
                case "N": return 07; // July
                case "Q": return 08; // August
                case "U": return 09; // September
                case "V": return 10; // October
                case "X": return 11; // November
                case "Z": return 12; // December
                default: throw new ArgumentOutOfRangeException(nameof(code), code, "Month't code is invalid");
            }
        }

        /// <summary>
        /// Ограничить период запроса.
        /// </summary>
        /// <param name="logger">Логгер.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="period">Период.</param>
        public static void TrimRequestPeriod(this ILoggerSource logger, MarketDataRequest request, TimeSpan period)
        {
            // A span exactly equal to the period is left as it is, and To is never changed by this
            // overload.
            if (request.To - request.From <= period)
            {
                return;
            }

            logger.LogInfo($"[{request.RequestId}] Requested time period more than {period.TotalDays} days");

            // From is rebuilt from To's calendar date minus the period minus one extra day,
            // keeping From's own time of day. Example: period 10 days, To on day 20 at 14:00, From
            // on day 1 at 09:30 gives day 20 00:00 − 10 − 1 = day 9, plus 09:30, so From becomes
            // day 9 at 09:30 and the span is a little over 11 days.
            request.From = request.To.Date
                .Subtract(period)
                .Subtract(TimeSpan.FromDays(1))
                .Add(request.From.TimeOfDay);
        }

        /// <summary>
        /// Ограничить период запроса.
        /// </summary>
        /// <param name="logger">Логгер.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="accountType">Вид консоли торговой платформы.</param>
        /// <param name="expiryDate">Дата экспирации инструмента.</param>
        public static void TrimRequestPeriod(
            this ILoggerSource logger,
            MarketDataRequest request,
            AccountTypes accountType,
            DateTime? expiryDate)
        {
            // Crypto contracts are never trimmed, whatever the account type or expiry.
            if (request.Contract.IsCrypto())
            {
                return;
            }

            var period = TimeSpan.FromDays(10);

            // expiryDate is nullable, and a comparison with null is false, so a missing expiry
            // skips this block and goes to the unconditional trim below. Only an instrument that
            // has not yet expired, compared with the current UTC time, reaches the per-account
            // choice.
            if (expiryDate >= DateTime.UtcNow)
            {
                switch (accountType)
                {
                    // Live and Study accounts get the full requested range for instruments that
                    // have not expired.
                    case AccountTypes.Live:
                    case AccountTypes.Study:
                        return;
                    case AccountTypes.Demo:
                    case AccountTypes.ExtendedDemo:
                        logger.TrimRequestPeriod(request, period);
                        return;
                    default:
                        // Account types not listed above throw, but only when the instrument has
                        // not expired.
                        throw new ArgumentOutOfRangeException(nameof(accountType), accountType, null);
                }
            }

            // Expired instruments and those without an expiry are trimmed to ten days on every
            // account type. After that, a window that reaches today's local date is moved back one
            // whole day at both ends, and its length stays the same.
            logger.TrimRequestPeriod(request, period);
            if (request.To >= DateTime.Today)
            {
                request.From = request.From.AddDays(-1);
                request.To = request.To.AddDays(-1);
            }
        }
    }
}
