// Stand-in for the dxFeed .NET API (com.dxfeed.api.candle): candle symbols and their attributes, in the API's text
// form "BASE&X{=5m,a=s,pl=0.25}" (exchange after '&', attributes in braces).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace com.dxfeed.api.candle
{
	public interface ICandleSymbolAttribute
	{
	}

	public enum CandleType
	{
		TICK,
		SECOND,
		MINUTE,
		HOUR,
		DAY,
		WEEK,
		MONTH,
		OPTEXP,
		YEAR,
		VOLUME,
		PRICE,
		PRICE_MOMENTUM,
		PRICE_RENKO,
	}

	/// <summary>A candle symbol: the instrument's symbol with the exchange, period, price, session, alignment and price level of its candles.</summary>
	public sealed class CandleSymbol
	{
		private readonly List<string> attributes;

		private CandleSymbol(string baseSymbol, char exchange, List<string> attributes, double priceLevel)
		{
			BaseSymbol = baseSymbol;
			ExchangeCode = exchange;
			this.attributes = attributes;
			PriceLevel = priceLevel;
		}

		public string BaseSymbol { get; }

		public char ExchangeCode { get; }

		/// <summary>The price level of the candles' volume profile; NaN when the symbol names none.</summary>
		public double PriceLevel { get; }

		/// <summary>Reads the text form.</summary>
		public static CandleSymbol ValueOf(string symbol)
		{
			if (symbol == null)
				throw new ArgumentNullException(nameof(symbol));

			var brace = symbol.IndexOf('{');
			var head = brace < 0 ? symbol : symbol[..brace];
			var attributes = brace < 0
				? new List<string>()
				: symbol[(brace + 1)..].TrimEnd('}').Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
			var amp = head.LastIndexOf('&');
			var exchange = amp >= 0 && amp == head.Length - 2 ? head[^1] : '\0';
			var baseSymbol = exchange != '\0' ? head[..amp] : head;
			var level = attributes.FirstOrDefault(a => a.StartsWith("pl=", StringComparison.Ordinal));
			var priceLevel = level == null ? double.NaN : double.Parse(level[3..], CultureInfo.InvariantCulture);

			return new CandleSymbol(baseSymbol, exchange, attributes, priceLevel);
		}

		/// <summary>The symbol of <paramref name="symbol"/> with these attributes; a default attribute adds nothing.</summary>
		public static CandleSymbol ValueOf(string symbol, params ICandleSymbolAttribute[] attributes)
		{
			var exchange = attributes.OfType<CandleSymbolAttributes.Exchange>().Select(e => e.Code).FirstOrDefault();
			var texts = attributes.Where(a => a is not CandleSymbolAttributes.Exchange).Select(AttributeText)
				.Where(t => t.Length > 0).ToList();
			var level = attributes.OfType<CandlePriceLevel>().FirstOrDefault();

			// Here the text is taken whole as BaseSymbol and is not read for an exchange or braces
			// as the one-argument ValueOf does; dxFeed parses such text and merges its attributes
			// with the given ones.
			return new CandleSymbol(symbol, exchange, texts, level?.Value ?? double.NaN);
		}

		private static string AttributeText(ICandleSymbolAttribute attribute) => attribute switch
		{
			CandleSymbolAttributes.Period period => period.IsDefault ? string.Empty : "=" + period,
			CandlePriceLevel level => double.IsNaN(level.Value) || level.Value == 0 ? string.Empty : "pl=" + level,
			_ => attribute.ToString(),
		};

		public override string ToString()
		{
			var head = ExchangeCode == '\0' ? BaseSymbol : BaseSymbol + "&" + ExchangeCode;
			return attributes.Count == 0 ? head : head + "{" + string.Join(",", attributes) + "}";
		}

		public override bool Equals(object obj) => obj is CandleSymbol other && other.ToString() == ToString();

		public override int GetHashCode() => ToString().GetHashCode();
	}

	public sealed class CandlePriceLevel : ICandleSymbolAttribute
	{
		private CandlePriceLevel(double value) => Value = value;

		public double Value { get; }

		public static CandlePriceLevel ValueOf(double value) => new CandlePriceLevel(value);

		public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
	}

	public static class CandleSymbolAttributes
	{
		public sealed class Exchange : ICandleSymbolAttribute
		{
			public static readonly Exchange DEFAULT = new Exchange('\0');

			private Exchange(char code) => Code = code;

			public char Code { get; }

			public static Exchange NewExchange(char code) => new Exchange(code);

			public override string ToString() => Code == '\0' ? string.Empty : Code.ToString();
		}

		/// <summary>The candles' period: a value and its unit ("5m", "h", "100v").</summary>
		public sealed class Period : ICandleSymbolAttribute
		{
			private static readonly Dictionary<CandleType, string> Units = new()
			{
				[CandleType.TICK] = "t", [CandleType.SECOND] = "s", [CandleType.MINUTE] = "m", [CandleType.HOUR] = "h",
				[CandleType.DAY] = "d", [CandleType.WEEK] = "w", [CandleType.MONTH] = "mo", [CandleType.OPTEXP] = "o",
				[CandleType.YEAR] = "y", [CandleType.VOLUME] = "v", [CandleType.PRICE] = "p",
				[CandleType.PRICE_MOMENTUM] = "pm", [CandleType.PRICE_RENKO] = "pr",
			};

			private Period(double value, CandleType type)
			{
				Value = value;
				Type = type;
			}

			public double Value { get; }

			public CandleType Type { get; }

			internal bool IsDefault => Value == 1 && Type == CandleType.TICK;

			public static Period NewPeriod(double value, CandleType type) => new Period(value, type);

			public override string ToString() =>
				(Value == 1 ? string.Empty : Value.ToString(CultureInfo.InvariantCulture)) + Units[Type];
		}

		/// <summary>
		/// Only DEFAULT exists in this stub, and it adds nothing to a symbol, whereas dxFeed also
		/// has other candle price types such as bid and ask.
		/// </summary>
		public sealed class Price : ICandleSymbolAttribute
		{
			public static readonly Price DEFAULT = new Price(string.Empty);

			private readonly string text;

			private Price(string text) => this.text = text;

			public override string ToString() => text;
		}

		/// <summary>
		/// Only DEFAULT exists in this stub, and it adds nothing to a symbol, whereas dxFeed also
		/// offers sessions such as the regular trading hours.
		/// </summary>
		public sealed class Session : ICandleSymbolAttribute
		{
			public static readonly Session DEFAULT = new Session(string.Empty);

			private readonly string text;

			private Session(string text) => this.text = text;

			public override string ToString() => text;
		}

		public sealed class Alignment : ICandleSymbolAttribute
		{
			public static readonly Alignment DEFAULT = new Alignment(string.Empty);
			public static readonly Alignment SESSION = new Alignment("a=s");

			private readonly string text;

			private Alignment(string text) => this.text = text;

			public override string ToString() => text;
		}
	}
}
