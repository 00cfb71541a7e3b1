// Stand-in for the dxFeed .NET API (com.dxfeed.io): the CSV reader the connector reads candle downloads with, also
// used here for instrument profiles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace com.dxfeed.io
{
	/// <summary>Reads comma-separated records; a field in double quotes may hold commas, line breaks and doubled quotes.</summary>
	public sealed class CSVReader : IDisposable
	{
		private readonly TextReader reader;

		public CSVReader(TextReader reader) => this.reader = reader ?? throw new ArgumentNullException(nameof(reader));

		/// <summary>The next record's fields, or null at the end.</summary>
		public string[] ReadRecord()
		{
			var line = reader.ReadLine();
			if (line == null)
				return null;

			var fields = new List<string>();
			var field = new StringBuilder();
			var quoted = false;
			for (var i = 0; ; i++)
			{
				if (i == line.Length)
				{
					if (!quoted)
						break;
					// a quoted field goes on over the line break
					line = reader.ReadLine() ?? throw new FormatException("Unterminated quoted field");
					field.Append('\n');
					i = -1;
					continue;
				}

				var c = line[i];
				if (quoted)
				{
					if (c != '"')
						field.Append(c);
					else if (i + 1 < line.Length && line[i + 1] == '"')
						field.Append(line[++i]);
					else
						quoted = false;
				}
				else if (c == '"')
					quoted = true;
				else if (c == ',')
				{
					fields.Add(field.ToString());
					field.Clear();
				}
				else
					field.Append(c);
			}

			fields.Add(field.ToString());
			return fields.ToArray();
		}

		public void Dispose() => reader.Dispose();
	}
}
