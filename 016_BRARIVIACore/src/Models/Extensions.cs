/*
 * Extension helpers over the market models, in three groups: session-window lookups built on
 * Exchange.GetWorkingDateTime, field-by-field copies between existing model instances, and
 * classification, deletion and visibility checks. GetDateRange finds the latest session ending
 * before a time and then walks back day by day to widen the window over several sessions.
 * GetSessionWorkingTime probes hours around a time within that calendar day, and
 * GetSessionWorkingTimes repeats it day by day while dropping repeats. The IsDeleted and IsHidden
 * overloads walk navigation properties upward, from contract to instrument to exchange and from a
 * group through its parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRARIVIA.Core.Models
{
    public static class Extensions
    {
        /// <summary>
        /// Returns a window covering `days` sessions that ends with the latest session found just
        /// before endTime. The first loop probes one millisecond before endTime and moves back an
        /// hour on each miss; `continue` jumps to the year test, so the search stops once endTime
        /// falls before 2000, leaving start and end both equal to the original endTime.
        /// </summary>
        public static (DateTime start, DateTime end) GetDateRange(this Exchange exchange, DateTime endTime, int days)
        {
            var start = endTime;
            var end = endTime;
            do
            {
                var x = exchange.GetWorkingDateTime(endTime.AddMilliseconds(-1), true);
                if (x == null)
                {
                    endTime = endTime.AddHours(-1);
                    continue;
                }

                start = x.Item1;
                end = x.Item2;
                break;
            } while (endTime.Year >= 2000);

            // Second phase: count the sessions found so far and keep moving start to the earliest
            // one.
            var count = 0;
            var current = end.AddDays(1);
            while (count < days)
            {
                // The first probe lands at end minus one millisecond, which is inside the latest
                // session, so that session counts as the first of `days`. Each later probe is one
                // day and one millisecond earlier.
                current = current.AddDays(-1).AddMilliseconds(-1);
                // Lookback cap: with days = 5, the search gives up once current is more than 10
                // days before end, and start falls back to a plain 5 calendar days before end.
                if (current < end.AddDays(-days * 2))
                {
                    start = end.AddDays(-days);
                    break;
                }

                var data = exchange.GetWorkingDateTime(current, true);
                if (data == null)
                    data = exchange.GetWorkingDateTime(current.AddHours(-2), true);
                if (data != null)
                {
                    count++;
                    start = data.Item1;
                }
            }

            return (start, end);
        }
        
        /// <summary>
        /// Tries the exact time first. It then tries times i hours later and i hours earlier, the
        /// later one first, as long as the hour stays between 0 and 23 of the same day. For 22:00,
        /// i = 1 tries 23:00 and then 21:00, and i = 2 tries only 20:00. Returns null when no hour
        /// of that day has a session.
        /// </summary>
        public static Tuple<DateTime, DateTime> GetSessionWorkingTime(this Exchange exchange, DateTime time, bool convertTimeIfNeed = true)
        {
            if (TryGetTime(exchange, time, convertTimeIfNeed, out var timesData))
                return timesData;

            for (var i = 1; i < 24; i++)
            {
                if (time.Hour + i <= 23)
                {
                    var pTime = time.AddHours(i);

                    if (TryGetTime(exchange, pTime, convertTimeIfNeed, out timesData))
                        return timesData;
                }
                
                if (time.Hour - i >= 0)
                {
                    var nTime = time.AddHours(-i);

                    if (TryGetTime(exchange, nTime, convertTimeIfNeed, out timesData))
                        return timesData;
                } 
            }

            return null;
        }

        /// <summary>
        /// Yields sessions lazily, going back one day at a time from `from` down to `to`, both
        /// included. When `from` is earlier than `to`, nothing is yielded. No time conversion is
        /// applied. A session is skipped when its start equals that of the previous day's result.
        /// </summary>
        public static IEnumerable<(DateTime begin, DateTime end)> GetSessionWorkingTimes(this Exchange exchange, DateTime from, DateTime to)
        {
            Tuple<DateTime, DateTime> prevItem = null;
            for (var i = from; i >= to; i = i.AddDays(-1))
            {
                var data = exchange.GetSessionWorkingTime(i, false);
                if (data != null && (prevItem == null || data.Item1 != prevItem.Item1))
                {
                    yield return (data.Item1, data.Item2);
                }

                // prevItem is overwritten even with null, so repeats are dropped only between
                // neighbouring days that both have a session.
                prevItem = data;
            }
        }
        
        /// <summary>
        /// Turns the nullable result of GetWorkingDateTime into the Try pattern; timesData is null
        /// when the method returns false.
        /// </summary>
        private static bool TryGetTime(Exchange exchange, DateTime time, bool convertTimeIfNeed, out Tuple<DateTime, DateTime> timesData)
        {
            var data = exchange.GetWorkingDateTime(time, convertTimeIfNeed);
            if (data != null)
            {
                timesData = data;
                return true;
            }

            timesData = default;
            return false;
        }

        /// <summary>
        /// Overwrites the fields of an existing Exchange in place instead of making a new one.
        /// ToList gives the target its own WorkingTimes list, so adding to or removing from one
        /// list leaves the other unchanged, though both lists hold the same elements. It throws if
        /// source.WorkingTimes is null.
        /// </summary>
        public static void CopyTo(this Exchange source, Exchange exchange)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (exchange == null)
                throw new ArgumentNullException(nameof(exchange));
            exchange.Id = source.Id;
            exchange.Code = source.Code;
            exchange.ExchangeCode = source.ExchangeCode;
            exchange.Name = source.Name;
            exchange.Country = source.Country;
            exchange.ConvertTradeTimeToLocal = source.ConvertTradeTimeToLocal;
            exchange.TimeZoneInfo = source.TimeZoneInfo;
            exchange.TimeZone = source.TimeZone;
            exchange.WorkingTimes = source.WorkingTimes.ToList();
            exchange.DefaultInstrumentGroupId = source.DefaultInstrumentGroupId;
            exchange.IsDeleted = source.IsDeleted;
            exchange.AllowUpdateInstrument = source.AllowUpdateInstrument;
            exchange.AllowUpdateContract = source.AllowUpdateContract;
            exchange.FirstDayOfWeek = source.FirstDayOfWeek;
        }

        /// <summary>
        /// As with WorkingTimes, Expirations gets a new list that holds the same elements.
        /// </summary>
        public static void CopyTo(this InstrumentExpirationGroup source, InstrumentExpirationGroup expirationGroup)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (expirationGroup == null)
                throw new ArgumentNullException(nameof(expirationGroup));
            expirationGroup.Id = source.Id;
            expirationGroup.Name = source.Name;
            expirationGroup.Expirations = source.Expirations.ToList();
        }

        /// <summary>
        /// ParentGroup is assigned by reference, so both groups point to the same parent object,
        /// and ParentGroupId is kept in step with it.
        /// </summary>
        public static void CopyTo(this InstrumentGroup source, InstrumentGroup instrumentGroup)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (instrumentGroup == null)
                throw new ArgumentNullException(nameof(instrumentGroup));
            instrumentGroup.Id = source.Id;
            instrumentGroup.Name = source.Name;
            instrumentGroup.Order = source.Order;
            instrumentGroup.IsHidden = source.IsHidden;
            instrumentGroup.ParentGroup = source.ParentGroup;
            instrumentGroup.ParentGroupId = source.ParentGroupId;
        }

        /// <summary>
        /// Copies the identifying and scalar fields, plus the ExpirationGroup reference and its id.
        /// </summary>
        public static void CopyTo(this Instrument source, Instrument instrument)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (instrument == null)
                throw new ArgumentNullException(nameof(instrument));
            instrument.Id = source.Id;
            instrument.Code = source.Code;
            instrument.Name = source.Name;
            instrument.Type = source.Type;
            instrument.ExchangeId = source.ExchangeId;
            instrument.GroupId = source.GroupId;
            instrument.ExpirationGroup = source.ExpirationGroup;
            instrument.ExpirationGroupId = source.ExpirationGroupId;
            instrument.IsDeleted = source.IsDeleted;
            instrument.DefaultScale = source.DefaultScale;
        }

        public static void CopyTo(this Contract source, Contract contract)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (contract == null)
                throw new ArgumentNullException(nameof(contract));
            contract.Id = source.Id;
            contract.InstrumentId = source.InstrumentId;
            contract.Code = source.Code;
            contract.Expiration = source.Expiration;
            contract.TickSize = source.TickSize;
            contract.TickCost = source.TickCost;
            contract.MinLot = source.MinLot;
            contract.LotSize = source.LotSize;
            contract.IsDeleted = source.IsDeleted;
        }

        /// <summary>
        /// Spot crypto and crypto futures both count as crypto.
        /// </summary>
        public static bool IsCrypto(this Contract contract)
        {
            if (contract == null)
                throw new ArgumentNullException(nameof(contract));
            return contract.Type == InstrumentTypes.Crypto || contract.Type == InstrumentTypes.CryptoFutures;
        }

        public static bool IsStock(this Contract contract)
        {
            if (contract == null)
                throw new ArgumentNullException(nameof(contract));
            return contract.Type == InstrumentTypes.UsStocks || contract.Type == InstrumentTypes.EuStocks ||
                   contract.Type == InstrumentTypes.RusStocks;
        }

        public static bool IsIndex(this Contract contract)
        {
            if (contract == null)
                throw new ArgumentNullException(nameof(contract));
            return contract.Type == InstrumentTypes.Indexes;
        }

        public static bool IsFutures(this Contract contract)
        {
            if (contract == null)
                throw new ArgumentNullException(nameof(contract));
            return contract.Type == InstrumentTypes.UsFutures || contract.Type == InstrumentTypes.RusFutures;
        }

        /// <summary>
        /// A contract counts as deleted if it, its instrument or that instrument's exchange is
        /// flagged. Instrument and Exchange must be loaded, because a null one raises
        /// ArgumentNullException in the next overload.
        /// </summary>
        public static bool IsDeleted(this Contract contract)
        {
            if (contract == null)
                throw new ArgumentNullException(nameof(contract));
            if (contract.IsDeleted)
                return true;
            return IsDeleted(contract.Instrument);
        }

        public static bool IsDeleted(this Instrument instrument)
        {
            if (instrument == null)
                throw new ArgumentNullException(nameof(instrument));
            if (instrument.IsDeleted)
                return true;
            return IsDeleted(instrument.Exchange);
        }

        public static bool IsDeleted(this Exchange exchange)
        {
            if (exchange == null)
                throw new ArgumentNullException(nameof(exchange));
            return exchange.IsDeleted;
        }

        /// <summary>
        /// contract.Instrument must be non-null here; a null Group raises ArgumentNullException in
        /// the group overload.
        /// </summary>
        public static bool IsHidden(this Contract contract)
        {
            if (contract == null)
                throw new ArgumentNullException(nameof(contract));
            return IsHidden(contract.Instrument.Group);
        }

        /// <summary>
        /// A group counts as hidden if it or any group above it is flagged. The recursion stops at
        /// the first hidden group or at a group with no parent.
        /// </summary>
        public static bool IsHidden(this InstrumentGroup group)
        {
            if (group == null)
                throw new ArgumentNullException(nameof(group));
            if (group.IsHidden)
                return true;
            if (group.ParentGroup != null)
                return IsHidden(group.ParentGroup);
            return false;
        }
    }
}
