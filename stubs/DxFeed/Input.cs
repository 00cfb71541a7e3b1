// Stand-in for the dxFeed .NET API: the run's input its connection delivers, a plain text file named by the
// connection's address (the address without its ":port"). One event a line, "Kind SYMBOL name=value ...":
//   @token TEXT                       the token a connection must carry (none: any connection is let in)
//   Quote SYMBOL bid= bidSize= ask= askSize= [scope=Composite|Regional] [time=]
//   TimeAndSale SYMBOL price= size= [side=Buy|Sell|Undefined] [bid=] [ask=] [index=] [conditions=] [valid=false] [scope=] [time=]
//   Summary SYMBOL openInterest=
//   Book SYMBOL [source=] bids=PRICExSIZE;... asks=PRICExSIZE;...     the whole book at that moment
//   Candle SYMBOL open= high= low= close= volume= [bidVolume=] [askVolume=] [count=] [time=]
// plus [flags=SnapshotBegin|SnapshotEnd|...] on any event. A time is UTC ("yyyy-MM-ddTHH:mm:ss"); without one an
// event carries the time it is delivered at. '#' starts a comment line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using com.dxfeed.api.data;
using com.dxfeed.api.events;

namespace com.dxfeed.native
{
	internal sealed class InputEvent
	{
		public string Kind { get; init; }

		public string Symbol { get; init; }

		public Dictionary<string, string> Values { get; init; }

		public string Get(string name, string fallback = null) => Values.TryGetValue(name, out var value) ? value : fallback;

		public double Number(string name) =>
			Values.TryGetValue(name, out var value) ? double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture) : double.NaN;

		/// <summary>The event's time, or <paramref name="now"/> when it names none.</summary>
		public DateTime Time(DateTime now) => Values.TryGetValue("time", out var value)
			? DateTime.SpecifyKind(DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal), DateTimeKind.Utc)
			: now;

		public EventFlag Flags => Values.TryGetValue("flags", out var value)
			? value.Split('|', StringSplitOptions.RemoveEmptyEntries).Aggregate((EventFlag)0, (f, n) => f | Enum.Parse<EventFlag>(n, true))
			: 0;

		public Scope Scope => Enum.Parse<Scope>(Get("scope", nameof(Scope.Composite)), true);
	}

	internal sealed class Input
	{
		public string Token { get; private set; }

		public List<InputEvent> Events { get; } = new();

		public static Input Read(string path)
		{
			var input = new Input();
			foreach (var raw in File.ReadAllLines(path))
			{
				var line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
					continue;

				var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (parts[0] == "@token")
				{
					input.Token = parts.Length > 1 ? parts[1] : string.Empty;
					continue;
				}

				if (parts.Length < 2)
					throw new FormatException($"No symbol in the input line '{line}'");

				input.Events.Add(new InputEvent
				{
					Kind = parts[0],
					Symbol = parts[1],
					Values = parts.Skip(2).Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : string.Empty),
				});
			}

			return input;
		}
	}
}
