/*
 * Translates between the data-feed core's orders, security filters, currencies and subscription
 * flags and the Cqg, Order2 and MarketData2 message types, in both directions. Outgoing orders go
 * through ToOrderParams, which combines the Order-side converters (duration, type, side, expiry
 * ticks, quantity) into one Order2.Order. Incoming orders, trades and statuses are read back
 * through the matching Order2-side converters. The duration converters are designed to be
 * inverses: a day order travels as today's date, good-till-cancel as null, fill-or-kill as
 * DateTime.MinValue, and a good-till-date as DateTime ticks. Security codes are rewritten through
 * one shared static symbol table, looked up by key going out and scanned by value coming back.
 */
namespace BRARIVIA.Cqg.Extensions
{
    using OBVENO.DataFeedsCore;

    using MarketData2;

    using Order2;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Utils.Common;
    using Utils.Common.Collections;

    using Cqg = global::Cqg;
    using Order = OBVENO.DataFeedsCore.Order;

    /// <summary>
    /// Holds only stateless conversions plus the read-only ExchangeSymbolsMapping table. In that
    /// table each key is an exchange code and the tuple holds the server symbol (Item1), an
    /// exchange name (Item2) and a SecType (Item3). Lookups by key are hashed. Lookups by server
    /// symbol scan every entry. Several keys share the same Item1, so a reverse lookup can match
    /// more than one key.
    /// </summary>
    internal static class Adapter
    {

        /// <summary>
        /// Таблица соответствия биржевых символов символам сервера.
        /// </summary>
        private static readonly Dictionary<string, Tuple<string, string, SecType>> ExchangeSymbolsMapping = new Dictionary<string, Tuple<string, string, SecType>>
        {
			{ "6A", new Tuple<string, string, SecType>("AUD/USD", "CME", SecType.Futures) },
			{ "6B", new Tuple<string, string, SecType>("6B", "CME", SecType.Futures) },
			{ "6E", new Tuple<string, string, SecType>("EUR/USD", "CBOT", SecType.Futures) },
			{ "6J", new Tuple<string, string, SecType>("USD/JPY", "NYMEX", SecType.Futures) },
			{ "6M", new Tuple<string, string, SecType>("USD/MXN", "COMEX", SecType.Futures) },
			{ "6N", new Tuple<string, string, SecType>("NZD/USD", "COMEX", SecType.Futures) },
			{ "6R", new Tuple<string, string, SecType>("USD/RUB", "ICEUS", SecType.Futures) },
			{ "BP", new Tuple<string, string, SecType>("GBP/USD", "ICEEU", SecType.Futures) },
			{ "DX", new Tuple<string, string, SecType>("$USDOLLAR", "EUREX", SecType.Futures) },
			{ "HG", new Tuple<string, string, SecType>("COPPER", "CFE", SecType.Futures) },
			{ "ES", new Tuple<string, string, SecType>("E-Mini S&P500", "LME", SecType.Futures) },
			{ "RTY", new Tuple<string, string, SecType>("E-Mini Russell 2000", "LME", SecType.Futures) },
			{ "YM", new Tuple<string, string, SecType>("E-Mini Dow ($5)", "LME", SecType.Futures) },
			{ "GC", new Tuple<string, string, SecType>("Gold", "LME", SecType.Futures) },
			{ "NKD", new Tuple<string, string, SecType>("Nikkei 225 Dollar", "LME", SecType.Futures) },
			{ "NQ", new Tuple<string, string, SecType>("E-Mini Nasdaq 100", "LME", SecType.Futures) },
			{ "SI", new Tuple<string, string, SecType>("Silver", "LME", SecType.Futures) },
			{ "CL", new Tuple<string, string, SecType>("Crude Oil", "LME", SecType.Futures) },
			{ "BR", new Tuple<string, string, SecType>("Brent Crude", "LME", SecType.Futures) },
			{ "BRN", new Tuple<string, string, SecType>("Brent Crude", "COMEX", SecType.Futures) },
			{ "QI", new Tuple<string, string, SecType>("E-Mini Silver", "SGX", SecType.Futures) },
			{ "CT", new Tuple<string, string, SecType>("Cotton #2", "OSE", SecType.Futures) },
			{ "YX", new Tuple<string, string, SecType>("LME Select Zinc", "OSE", SecType.Futures) },
			{ "AUP", new Tuple<string, string, SecType>("Palladium", "OSE", SecType.Futures) },
			{ "LAD", new Tuple<string, string, SecType>("LAD", "OSE", SecType.Futures) },
			{ "LCO", new Tuple<string, string, SecType>("Crude Oil", "SHFE", SecType.Futures) },
			{ "CPLDN", new Tuple<string, string, SecType>("Copper LME", "SHFE", SecType.Futures) },
			{ "LPBDN", new Tuple<string, string, SecType>("Copper LME", "SHFE", SecType.Futures) },
			{ "LZHDN", new Tuple<string, string, SecType>("LZHDN", "SHFE", SecType.Futures) },
			{ "LALDN", new Tuple<string, string, SecType>("LALDN", "SHFE", SecType.Futures) },
			{ "RM", new Tuple<string, string, SecType>("Euro-Russian Milled Wheat", "COMEX", SecType.Futures) },
			{ "LSXDN", new Tuple<string, string, SecType>("LSXDN", "COMEX", SecType.Futures) },
			{ "ZSEDN", new Tuple<string, string, SecType>("LME Nickel", "COMEX", SecType.Futures) },
			{ "CAADN", new Tuple<string, string, SecType>("Shanghai Copper Futures", "COMEX", SecType.Futures) },
			{ "ZSXDN", new Tuple<string, string, SecType>("Shanghai Nickel", "CME", SecType.Futures) },
			{ "SCHDN", new Tuple<string, string, SecType>("SCHDN", "CME", SecType.Futures) },
			{ "DY2LH6", new Tuple<string, string, SecType>("NOX UMK Index (3pm)", "COMEX", SecType.Futures) },
			{ "DY2LH1", new Tuple<string, string, SecType>("NOX UMK Index (3pm)", "COMEX", SecType.Futures) },
			{ "DY2LJ1", new Tuple<string, string, SecType>("NOX UMK Index (3pm)", "COMEX", SecType.Futures) },
			{ "HO", new Tuple<string, string, SecType>("Heating Oil (NY)", "HKEX", SecType.Futures) },
			{ "I46ST242", new Tuple<string, string, SecType>("SUPP2 Element 7 Index", "ASX", SecType.Futures) },
			{ "CME.NQSP13", new Tuple<string, string, SecType>("NQ", "CBOT", SecType.Futures) },
			{ "EN", new Tuple<string, string, SecType>("EN", "CBOT", SecType.Futures) },
			{ "QG", new Tuple<string, string, SecType>("Natural Gas", "ASX", SecType.Futures) },
			{ "LEP", new Tuple<string, string, SecType>("Live Cattle", "ASX", SecType.Futures) },
			{ "GMP", new Tuple<string, string, SecType>("Gold Mini-sized", "CBOT", SecType.Futures) },
			{ "CG1", new Tuple<string, string, SecType>("MCL - WTI COMDTY TOP TRADER NET POSITION.IDC", "ASX", SecType.Futures) },
			{ "IMD", new Tuple<string, string, SecType>("Mid-Cap E-mini", "CBOT", SecType.Futures) },
			{ "GLS", new Tuple<string, string, SecType>("GLS", "CBOT", SecType.Futures) },
			{ "A0Z.1", new Tuple<string, string, SecType>("Silver Mini-sized", "CBOT", SecType.Futures) },
			{ "6B7", new Tuple<string, string, SecType>("FX British Sterling/USD Future", "COMEX", SecType.Futures) },
			{ "WTA", new Tuple<string, string, SecType>("Wheat Chi RollingOnemonth Fut", "ASX", SecType.Futures) },
			{ "CC", new Tuple<string, string, SecType>("Cocoa ICE Rolling Basis CME", "MEFF", SecType.Futures) },
			{ "DJWLME", new Tuple<string, string, SecType>("Bloomberg LME", "LME", SecType.Futures) },
			{ "CUP", new Tuple<string, string, SecType>("CUP", "TOCOM", SecType.Futures) },
			{ "RLL", new Tuple<string, string, SecType>("RLL", "TOCOM", SecType.Futures) },
			{ "UX", new Tuple<string, string, SecType>("UX", "LME", SecType.Futures) },
			{ "RUAM2010", new Tuple<string, string, SecType>("RUAM2010", "LME", SecType.Futures) },
			{ "AA", new Tuple<string, string, SecType>("AA", "LME", SecType.Futures) },
			{ "AE", new Tuple<string, string, SecType>("AE", "LME", SecType.Futures) },
			{ "B", new Tuple<string, string, SecType>("B", "LME", SecType.Futures) },
			{ "BA", new Tuple<string, string, SecType>("BA", "LME", SecType.Futures) },
			{ "BAC", new Tuple<string, string, SecType>("BAC", "LME", SecType.Futures) },
			{ "C", new Tuple<string, string, SecType>("Citigroup", "LME", SecType.Futures) },
			{ "BNPP.NXDAX", new Tuple<string, string, SecType>(".DAX", "LME", SecType.Futures) },
			{ "BNPP.NXDAXd", new Tuple<string, string, SecType>("BNPP.NXDAXd", "NYMEX", SecType.Futures) },
			{ "CAT", new Tuple<string, string, SecType>("CAT", "CME", SecType.Futures) },
			{ "CSCO", new Tuple<string, string, SecType>("CSCO", "CME", SecType.Futures) },
			{ "CVX", new Tuple<string, string, SecType>("CVX", "KRX", SecType.Futures) },
			{ "DD", new Tuple<string, string, SecType>("DD", "CME", SecType.Futures) },
			{ "DE", new Tuple<string, string, SecType>("DE", "NYMEX", SecType.Futures) },
			{ "DIS", new Tuple<string, string, SecType>("DIS", "NYMEX", SecType.Futures) },
			{ "Fp", new Tuple<string, string, SecType>("Fp", "NYMEX", SecType.Futures) },
			{ "FESZ", new Tuple<string, string, SecType>("Federation", "COMEX", SecType.Futures) },
			{ "GE", new Tuple<string, string, SecType>("General Electric", "NASDAQ", SecType.Futures) },
			{ "GM", new Tuple<string, string, SecType>("General Motors", "CBOT", SecType.Futures) },
			{ "GOOGL", new Tuple<string, string, SecType>("Google", "CBOT", SecType.Futures) },
			{ "GS", new Tuple<string, string, SecType>("Goldman Sachs", "FXCM", SecType.Futures) },
			{ "HD", new Tuple<string, string, SecType>("HD", "CBOE", SecType.Futures) },
			{ "HPQ", new Tuple<string, string, SecType>("H.Packard", "LME", SecType.Futures) },
			{ "IBM", new Tuple<string, string, SecType>("IBM", "LME", SecType.Futures) },
			{ "INTC", new Tuple<string, string, SecType>("INTEL", "LME", SecType.Futures) },
			{ "INTR", new Tuple<string, string, SecType>("INTRO", "ASX", SecType.Futures) },
			{ "JNJ", new Tuple<string, string, SecType>("Johnson & Johnson", "KRX", SecType.Futures) },
			{ "JPM", new Tuple<string, string, SecType>("J.P.Morgan Chase&Co", "COMEX", SecType.Futures) },
			{ "KFT", new Tuple<string, string, SecType>("KFT", "COMEX", SecType.Futures) },
			{ "KO", new Tuple<string, string, SecType>("KO", "NYMEX", SecType.Futures) },
			{ "MCD", new Tuple<string, string, SecType>("McDonalds", "COMEX", SecType.Futures) },
			{ "MMM", new Tuple<string, string, SecType>("MMM", "NYSE", SecType.Futures) },
			{ "MRK", new Tuple<string, string, SecType>("Merck & Co", "NYSE", SecType.Futures) },
			{ "MSFT", new Tuple<string, string, SecType>("Microsoft", "NYSEARCA", SecType.Stock) },
			{ "NKE", new Tuple<string, string, SecType>("Nike", "NYSEARCA", SecType.Stock) },
			{ "PEP", new Tuple<string, string, SecType>("Pepsico", "NYSEARCA", SecType.Stock) },
			{ "PFE", new Tuple<string, string, SecType>("Pfizer", "NYSEARCA", SecType.Stock) },
			{ "PG", new Tuple<string, string, SecType>("Procter & Gamble", "NYSEARCA", SecType.Stock) },
			{ "SNDA", new Tuple<string, string, SecType>("Sanmina-SCI", "NYSEARCA", SecType.Stock) },
			{ "NWS2", new Tuple<string, string, SecType>("News Corporation", "NYSEARCA", SecType.Stock) },
			{ "T", new Tuple<string, string, SecType>("AT&T", "NYSEARCA", SecType.Stock) },
			{ "TRV", new Tuple<string, string, SecType>("Travelers Companies", "NYSEARCA", SecType.Stock) },
			{ "UTX", new Tuple<string, string, SecType>("United Technologies", "NYSEARCA", SecType.Stock) },
		};

        /// <summary>
        /// Rebuilds a decimal as Significand × 10^Exponent, going through a double power of ten.
        /// For example, Significand 12345 with Exponent -2 gives 123.45. A missing value is read as
        /// zero rather than raising an error.
        /// </summary>
        public static decimal ToDecimal(this Cqg::Decimal @this)
        {
            if (@this == null)
            {
                return 0M;
            }

            // Math.Pow returns a double that is cast to decimal, so an exponent beyond decimal's
            // range throws OverflowException here.
            return @this.Significand * (decimal)Math.Pow(10, @this.Exponent);
        }

        /// <summary>
        /// Splits a .NET decimal into an integer significand and a base-10 exponent without
        /// floating point, so that ToDecimal can rebuild it. For example, 1.50m has unscaled value
        /// 150 and scale 2, giving Significand 150 and Exponent -2. Trailing zeros kept in the
        /// decimal's scale are carried over unchanged.
        /// </summary>
        public static Cqg::Decimal ToCqgDecimal(this decimal dec)
        {
			// GetBits returns the 96-bit unscaled integer in elements 0 to 2, plus a flags word in
			// element 3 that holds the scale in bits 16-23 and the sign in bit 31.
			int[] bits = Decimal.GetBits(dec);
			// Shifting the flags right by 30 moves the sign bit to bit 1, and masking with 2
			// isolates it. This gives 1 - 0 = 1 for positive values and 1 - 2 = -1 for negative
			// ones.
			int sign = 1 - (bits[3] >> 30 & 2);
			// Joins element 1 (high word) and element 0 (low word, read as unsigned so it does not
			// sign-extend) into a 64-bit magnitude, then applies the sign. Element 2 is not read.
			long significand = ((long)bits[1] << 32 | (uint)bits[0]) * sign;
			// The scale is the number of decimal digits after the point, so the exponent is its
			// negation, for example scale 3 becomes exponent -3.
			int exponent = -(bits[3] >> 16 & 0xFF);

			return new Cqg::Decimal 
			{
				Significand = significand, 
				Exponent = exponent,
			};
        }

        /// <summary>
        /// Casts the raw uint order_type through int to the Order2 enum and maps the four known
        /// kinds to OrderTypes. Any other code throws ArgumentOutOfRangeException.
        /// </summary>
        public static OrderTypes ToOrderTypes(this Order2.Order @this)
        {
            switch ((Order2.Order.OrderType)(int)@this.order_type)
            {
                case Order2.Order.OrderType.OrderTypeMkt:
                    return OrderTypes.Market;
                case Order2.Order.OrderType.OrderTypeLmt:
                    return OrderTypes.Limit;
                case Order2.Order.OrderType.OrderTypeStp:
                    return OrderTypes.Stop;
                case Order2.Order.OrderType.OrderTypeStl:
                    return OrderTypes.StopLimit;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Maps the raw side field of an incoming order to OrderDirections. A side code other than
        /// buy or sell throws.
        /// </summary>
        public static OrderDirections ToOrderDirections(this Order2.Order @this)
        {
            switch ((Order2.Order.Side)(int)@this.side)
            {
                case Order2.Order.Side.SideBuy:
                    return OrderDirections.Buy;
                case Order2.Order.Side.SideSell:
                    return OrderDirections.Sell;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Turns the order's duration code into the expiry convention used by the core Order. Today
        /// stands for a day order, null for no expiry, DateTime.MinValue for immediate-or-cancel
        /// kinds, and a concrete time for dated orders. ToCqg(Order) reads this convention back.
        /// </summary>
        public static DateTime? ToOrderExpirationData(this Order2.Order @this)
        {
            switch ((Order2.Order.Duration)(int)@this.duration)
            {
                case Order2.Order.Duration.DurationDay:
                    // DateTime.Today is the local date at midnight, which is the value
                    // ToCqg(Order) checks for to recognise a day order.
                    return DateTime.Today;

                case Order2.Order.Duration.DurationGtc:
                    return null;

                case Order2.Order.Duration.DurationGtd:
                    // GoodThruDate holds DateTime ticks, which is the form the outgoing
                    // ToOrderExpirationData writes.
                    return new DateTime(@this.GoodThruDate);

                case Order2.Order.Duration.DurationGtt:
                    return @this.GoodThruUtcTimestamp;

                case Order2.Order.Duration.DurationFak:
                case Order2.Order.Duration.DurationFok:
                    // Fill-and-kill and fill-or-kill both collapse to MinValue, so on the way back
                    // out either one becomes DurationFok.
                    return DateTime.MinValue;

                case Order2.Order.Duration.DurationAto:
                case Order2.Order.Duration.DurationAtc:
                    // At-the-open and at-the-close orders share the no-expiry value, so on the way
                    // back out they become DurationGtc.
                    return null;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Groups the detailed shared status codes into the core's four states: Pending while a
        /// request is in flight or suspended, Active while working, Failed on rejection or
        /// disconnect, and Done once expired, cancelled or filled. An unlisted status throws.
        /// </summary>
        public static OrderStates ToOrderStates(this Order2.OrderStatus @this)
        {
            switch ((Shared1.OrderStatus.Status)(int)@this.Status)
            {
                case Shared1.OrderStatus.Status.InTransit:
                case Shared1.OrderStatus.Status.InCancel:
                case Shared1.OrderStatus.Status.InModify:
                case Shared1.OrderStatus.Status.Suspended:
                    return OrderStates.Pending;

                case Shared1.OrderStatus.Status.Working:
                case Shared1.OrderStatus.Status.Activeat:
                    return OrderStates.Active;

                case Shared1.OrderStatus.Status.Rejected:
                case Shared1.OrderStatus.Status.Disconnected:
                    return OrderStates.Failed;

                case Shared1.OrderStatus.Status.Expired:
                case Shared1.OrderStatus.Status.Cancelled:
                case Shared1.OrderStatus.Status.Filled:
                    return OrderStates.Done;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Same side mapping as for orders, but it reads the Trade's Side property. A trade with an
        /// unknown side throws instead of defaulting.
        /// </summary>
        public static OrderDirections ToOrderDirections(this Order2.Trade @this)
        {
            switch ((Order2.Order.Side)(int)@this.Side)
            {
                case Order2.Order.Side.SideBuy:
                    return OrderDirections.Buy;
                case Order2.Order.Side.SideSell:
                    return OrderDirections.Sell;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Infers the outgoing duration from ExpiryDate alone, following the same convention as the
        /// incoming ToOrderExpirationData. Today becomes Day, null becomes Gtc, MinValue becomes
        /// Fok, and any other date becomes Gtd. The order of these checks is safe because a null
        /// nullable date never equals Today or MinValue.
        /// </summary>
        public static Order2.Order.Duration ToCqg(this Order @this)
        {
            if (@this.ExpiryDate == DateTime.Today)
            {
                return Order2.Order.Duration.DurationDay;
            }

            if (@this.ExpiryDate == null)
            {
                return Order2.Order.Duration.DurationGtc;
            }

            if (@this.ExpiryDate == DateTime.MinValue)
            {
                return Order2.Order.Duration.DurationFok;
            }

            return Order2.Order.Duration.DurationGtd;
        }

        /// <summary>
        /// Reverse of the incoming type mapping. An OrderTypes value outside the four supported
        /// kinds throws ArgumentOutOfRangeException.
        /// </summary>
        public static Order2.Order.OrderType ToOrderTypes(this Order @this)
        {
            switch (@this.Type)
            {
                case OrderTypes.Limit:
                    return Order2.Order.OrderType.OrderTypeLmt;

                case OrderTypes.Market:
                    return Order2.Order.OrderType.OrderTypeMkt;

                case OrderTypes.Stop:
                    return Order2.Order.OrderType.OrderTypeStp;

                case OrderTypes.StopLimit:
                    return Order2.Order.OrderType.OrderTypeStl;
            }

            throw new ArgumentOutOfRangeException();
        }

		/// <summary>
		/// Reverse of the incoming side mapping. A direction other than Buy or Sell throws.
		/// </summary>
		public static Order2.Order.Side ToOrderDirections(this Order @this)
        {
            switch (@this.Direction)
            {
                case OrderDirections.Buy:
					return Order2.Order.Side.SideBuy;

                case OrderDirections.Sell:
					return Order2.Order.Side.SideSell;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Produces the GoodThruDate value as DateTime ticks. The three sentinel expiries (null,
        /// MinValue, Today) give 0, because they carry no date of their own.
        /// </summary>
        public static long ToOrderExpirationData(this Order @this)
        {
            if (@this.ExpiryDate == null || @this.ExpiryDate == DateTime.MinValue || @this.ExpiryDate == DateTime.Today)
            {
                return 0;
            }

            return ((DateTime)@this.ExpiryDate).Ticks;
        }

        /// <summary>
        /// Builds the outgoing Order2.Order by combining the converters above. It stamps the
        /// current UTC time and uses the order's ExtId, formatted with the invariant culture, as
        /// the client order id. The accountId and contractId arguments are copied through as given.
        /// </summary>
        public static Order2.Order ToOrderParams(
            this Order @this,
            int accountId,
            uint contractId)
        {
            // The duration is computed once because it fills the duration field and also decides
            // whether GoodThruDate is set.
            var duration = @this.ToCqg();

            // Both prices are divided by the security's PriceMultiplier and truncated to int. For
            // example, a price of 1.2345 with a multiplier of 0.0001 becomes 12345. Any fractional
            // remainder of the division is dropped.
            var transactionData = new Order2.Order
            {
                AccountId = accountId,
                ContractId = contractId,
                WhenUtcTimestamp = DateTime.UtcNow,
                ClOrderId = @this.ExtId.ToInvariantString(),
                order_type = (uint)@this.ToOrderTypes(),
                duration = (uint)duration,
                side = (uint)@this.ToOrderDirections(),
                ScaledLimitPrice = (int)(@this.Price / @this.Security.PriceMultiplier),
                ScaledStopPrice = (int)(@this.TriggerPrice / @this.Security.PriceMultiplier),
                Qty = @this.QuantityToFill.ToCqgDecimal()
            };
            // Only a good-till-date order needs an explicit date. For the other durations,
            // ToOrderExpirationData would return 0 anyway.
            if (duration == Order2.Order.Duration.DurationGtd)
            {
                transactionData.GoodThruDate = @this.ToOrderExpirationData();
            }

            return transactionData;
        }

		/// <summary>
		/// Преобразовать код бумаги в код бумаги CQG.
		/// </summary>
		/// <param name="this"> Код бумаги. </param>
		/// <returns> Код бумаги CQG. </returns>
		public static string ToCqg(this SecurityFilter @this)
        {
            // A null filter is a caller error. An empty code, by contrast, is allowed and yields
            // an empty symbol.
            if (@this == null)
            {
                throw new ArgumentNullException(nameof(@this));
            }
            if (@this.Code.IsNullOrEmpty())
            {
                return string.Empty;
            }

			// First tries the whole code as a table key. The single-argument TryGetValue returns
			// the tuple, or null when the key is absent.
			var symbol = ExchangeSymbolsMapping.TryGetValue(@this.Code);
            if (symbol != null)
            {
                return symbol.Item1;
            }

            // Codes shorter than four characters cannot be split into a root of at least two
            // characters plus a two-character suffix, so they pass through unchanged.
            if (@this.Code.Length < 4)
            {
                return @this.Code;
            }

            // Treats the last two characters as a suffix and looks up the rest as the root. For
            // example, "ESZ5" splits into "ES" and "Z5" and becomes "E-Mini S&P500Z5".
            var s1 = @this.Code.Substring(0, @this.Code.Length - 2);
            var s2 = @this.Code.Substring(@this.Code.Length - 2);

            if (ExchangeSymbolsMapping.ContainsKey(s1))
            {
                return ExchangeSymbolsMapping[s1].Item1 + s2;
            }

            // A code whose root is not in the table is returned unchanged.
            return @this.Code;
        }

        /// <summary>
        /// Преобразовать код бумаги CQG в код бумаги.
        /// </summary>
        /// <param name="this"> Код бумаги CQG. </param>
        /// <returns> Код бумаги. </returns>
        public static Tuple<string, string, SecType> ToISTP(this string @this)
        {
            // Reverses ToCqg: it takes a server symbol and returns the exchange code, the exchange
            // name and the SecType. Unknown symbols come back unchanged, with an empty exchange
            // and SecType.Futures.
            if (@this == null)
            {
                throw new ArgumentNullException(nameof(@this));
            }
            // Only the empty string can reach this branch, because null was rejected above.
            if (@this.IsNullOrEmpty())
            {
                return new Tuple<string, string, SecType>(string.Empty, string.Empty, SecType.Futures);
            }

			// Scans the table for an entry whose server symbol equals the input. When nothing
			// matches, FirstOrDefault yields a default pair whose Key is null. When several keys
			// share that symbol, the first pair the enumeration yields is used.
			var nativeSymbol = ExchangeSymbolsMapping.FirstOrDefault(i => i.Value.Item1 == @this);
            if (nativeSymbol.Key != null)
            {
                return new Tuple<string, string, SecType>(nativeSymbol.Key, nativeSymbol.Value.Item2, nativeSymbol.Value.Item3);
            }

            // Symbols shorter than three characters cannot carry the three-character suffix
            // handled below.
            if (@this.Length < 3)
            {
                return new Tuple<string, string, SecType>(@this, string.Empty, SecType.Futures);
            }

            // The last three characters are treated as a suffix and the rest as the server symbol.
            var symbol = @this.Substring(0, @this.Length - 3);
            var config = @this.Substring(@this.Length - 3);

            var exchangeSymbol = ExchangeSymbolsMapping.FirstOrDefault(i => i.Value.Item1 == symbol);

            if (exchangeSymbol.Key == null)
            {
                return new Tuple<string, string, SecType>(@this, string.Empty, SecType.Futures);
            }
            // Drops the suffix's middle character before appending it to the key. For example,
            // "E-Mini S&P500Z25" splits into "E-Mini S&P500" and "Z25", and comes back as "ES" +
            // "Z5" = "ESZ5".
            return new Tuple<string, string, SecType>(exchangeSymbol.Key + config.Remove(1, 1), exchangeSymbol.Value.Item2, exchangeSymbol.Value.Item3);
        }

        /// <summary>
        /// Выполнить действие для объекта, если он не является нулевым.
        /// </summary>
        /// <typeparam name="T"> Тип. </typeparam>
        /// <param name="this"> Объект. </param>
        /// <param name="action"> Действие. </param>
        public static void IfNotNull<T>(this T @this, Action<T> action)
            where T : class
        {
            // Runs the action only for a non-null reference. A null action with a non-null value
            // would throw when invoked.
            if (@this != null)
            {
                action(@this);
            }
        }

        /// <summary>
        /// Выполнить действие для каждого элемента.
        /// </summary>
        /// <typeparam name="T"> Тип. </typeparam>
        /// <param name="this"> Объект. </param>
        /// <param name="action"> Действие. </param>
        public static void ForEach<T>(this ICollection<T> @this, Action<T> action)
        {
	        // Holds each element while the action runs on it.
	        var current = default(T);

            // An empty collection returns before enumeration starts. A null collection throws
            // here, when Count is read.
            if (@this.Count == 0)
            {
                return;
            }

            foreach (var item in @this)
            {
                current = item;
                action(current);
            }
        }

        /// <summary>
        /// Преобразовать строку в валюту CQG.
        /// </summary>
        /// <param name="this"> Строка. </param>
        /// <returns> Валюта. </returns>
        public static Currencies ToCurrencyType(this string @this)
        {
            // Parses the name case-insensitively, so "usd" and "USD" give the same member. A null
            // or unparsable string gives Currencies.None instead of throwing. Enum.TryParse also
            // accepts numeric strings.
            var t = @this;

            Currencies result;
            return Enum.TryParse(t, true, out result) ? result : Currencies.None;
        }

        /// <summary>
        /// Преобразовать тип данных в уровень подписки CQG.
        /// </summary>
        /// <param name="this"> Тип данных. </param>
        /// <returns> Уровень подписки. </returns>
		public static MarketDataSubscription.Level ToMarketDataSubscriptionLevel(this SubscriptionType @this)
		{
            // Each flag test requires every bit of that flag to be present in the combined value.
            var tradesFlag = (@this & SubscriptionType.Trades) == SubscriptionType.Trades;
            var bbaFlag = (@this & SubscriptionType.Bba) == SubscriptionType.Bba;

            MarketDataSubscription.Level level;
            // Picks the richest level requested, because each CQG level includes the ones below
            // it. Dom wins even on its own and yields trades, best bid/ask and depth. Bba alone
            // still yields trades.
            if ((@this & SubscriptionType.Dom) == SubscriptionType.Dom)
            {
                level = MarketDataSubscription.Level.LevelTradesBbaDom;
            }
            else if (bbaFlag)
            {
                level = MarketDataSubscription.Level.LevelTradesBba;
            }
            else if (tradesFlag)
            {
                level = MarketDataSubscription.Level.LevelTrades;
            }
            else
            {
                level = MarketDataSubscription.Level.LevelNone;
            }

            return level;
        }

        /// <summary>
        /// Преобразовать уровень подписки CQG в тип данных.
        /// </summary>
        /// <param name="this"> Уровень подписки. </param>
        /// <returns> Тип данных. </returns>
		public static SubscriptionType ToSubscribeData(this MarketDataSubscription.Level @this)
		{
			// Maps each CQG level back to the flags it delivers. Settlements and end-of-day become
			// None, and the volumes and detailed-depth variants collapse onto their base flags, so
			// this is not an exact inverse of ToMarketDataSubscriptionLevel. Any other level
			// throws, with the parameter name and value attached.
			switch (@this)
            {
                case MarketDataSubscription.Level.LevelNone:
                case MarketDataSubscription.Level.LevelSettlements:
                case MarketDataSubscription.Level.LevelEndOfDay:
	                return SubscriptionType.None;

                case MarketDataSubscription.Level.LevelTrades:
	                return SubscriptionType.Trades;

                case MarketDataSubscription.Level.LevelTradesBba:
                case MarketDataSubscription.Level.LevelTradesBbaVolumes:
	                return SubscriptionType.Trades | SubscriptionType.Bba;

                case MarketDataSubscription.Level.LevelTradesBbaDom:
                case MarketDataSubscription.Level.LevelTradesBbaDetailedDom:
	                return SubscriptionType.Trades | SubscriptionType.Bba | SubscriptionType.Dom;

                default:
	                throw new ArgumentOutOfRangeException(nameof(@this), @this, null);
            }
        }
    }
}
