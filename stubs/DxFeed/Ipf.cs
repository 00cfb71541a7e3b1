// Stand-in for the dxFeed .NET API (com.dxfeed.ipf): instrument profiles and their text format, where a line
// "#TYPE::=TYPE,FIELD,..." names the fields of that type's records and each other line is a record "TYPE,value,...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using com.dxfeed.io;

namespace com.dxfeed.ipf
{
	/// <summary>An instrument's profile: its fields by name.</summary>
	public sealed class InstrumentProfile
	{
		private readonly Dictionary<string, string> fields = new(StringComparer.Ordinal);

		public string GetField(string name) => fields.TryGetValue(name, out var value) ? value : string.Empty;

		public void SetField(string name, string value) => fields[name] = value ?? string.Empty;

		internal IEnumerable<string> FieldNames => fields.Keys;

		public string GetTypeName() => GetField("TYPE");

		public string GetSymbol() => GetField("SYMBOL");

		public string GetDescription() => GetField("DESCRIPTION");

		public string GetExchangeData() => GetField("EXCHANGE_DATA");

		public string GetOPOL() => GetField("OPOL");

		public string GetMMY() => GetField("MMY");

		public string GetTradingHours() => GetField("TRADING_HOURS");

		public string GetPriceIncrements() => GetField("PRICE_INCREMENTS");

		public double GetMultiplier() => double.TryParse(GetField("MULTIPLIER"), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;

		/// <summary>Days since 1970-01-01; a date "yyyy-MM-dd" is read as such.</summary>
		public int GetExpiration()
		{
			var text = GetField("EXPIRATION");
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var days))
				return days;
			return DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
				? (int)(date - DateTime.UnixEpoch).TotalDays
				: 0;
		}

		public override string ToString() => GetTypeName() + " " + GetSymbol();
	}

	public sealed class InstrumentProfileReader
	{
		/// <summary>Reads the profiles of a text stream.</summary>
		public IList<InstrumentProfile> Read(Stream stream)
		{
			var profiles = new List<InstrumentProfile>();
			var formats = new Dictionary<string, string[]>(StringComparer.Ordinal);
			using var csv = new CSVReader(new StreamReader(stream, Encoding.UTF8, true, 4096, leaveOpen: true));
			string[] record;
			while ((record = csv.ReadRecord()) != null)
			{
				if (record.Length == 0 || record.All(string.IsNullOrWhiteSpace))
					continue;

				var head = record[0];
				if (head.StartsWith("#", StringComparison.Ordinal))
				{
					var define = head.IndexOf("::=", StringComparison.Ordinal);
					if (define > 0)
						formats[head[1..define]] = new[] { head[(define + 3)..] }.Concat(record.Skip(1)).ToArray();
					continue;
				}

				if (!formats.TryGetValue(head, out var names))
					throw new FormatException($"Undefined type {head} in instrument profiles");

				var profile = new InstrumentProfile();
				for (var i = 0; i < names.Length && i < record.Length; i++)
					profile.SetField(names[i], record[i]);
				profiles.Add(profile);
			}

			return profiles;
		}

		/// <summary>Reads a stream named <paramref name="name"/>: gzip-compressed when the name ends in ".gz".</summary>
		public IList<InstrumentProfile> Read(Stream stream, string name)
		{
			if (name != null && name.EndsWith(".gz", StringComparison.OrdinalIgnoreCase))
			{
				using var gzip = new GZipStream(stream, CompressionMode.Decompress, leaveOpen: true);
				return Read(gzip);
			}

			return Read(stream);
		}

		/// <summary>Reads the profiles of a file or of an http(s) address, which is asked with the login and password.</summary>
		public IList<InstrumentProfile> ReadFromFile(string address, string login, string password)
		{
			if (!address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !address.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				using var file = File.OpenRead(address);
				return Read(file, address);
			}

			using var client = new HttpClient();
			if (login != null)
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
					Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + password)));
			using var body = new MemoryStream(client.GetByteArrayAsync(address).GetAwaiter().GetResult());
			return Read(body, new Uri(address).AbsolutePath);
		}
	}

	public sealed class InstrumentProfileWriter
	{
		/// <summary>Writes the profiles in the text format, a type's field names before its first record.</summary>
		public void WriteToFile(string file, IList<InstrumentProfile> profiles)
		{
			using var writer = new StreamWriter(file, false, new UTF8Encoding(false));
			var written = new HashSet<string>(StringComparer.Ordinal);
			foreach (var profile in profiles)
			{
				var names = new[] { "TYPE" }.Concat(profile.FieldNames.Where(n => n != "TYPE")).ToArray();
				var key = profile.GetTypeName() + "|" + string.Join(",", names);
				if (written.Add(key))
					writer.WriteLine("#" + profile.GetTypeName() + "::=" + string.Join(",", names.Select(Quote)));
				writer.WriteLine(string.Join(",", names.Select(n => Quote(profile.GetField(n)))));
			}

			writer.WriteLine("##COMPLETE");
		}

		private static string Quote(string value) =>
			value.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
	}
}
