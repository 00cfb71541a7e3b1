/*
 * Reads named schedule profiles from a file once, then parses working-hours strings into
 * WorkingHours objects. The constructor maps the name of each line starting with "P:" to the rest
 * of that line. Parse splits its input into a profile name and a semicolon-separated list of
 * key=value pairs. It prepends the profile text when the name is known, then fills fields or
 * per-day DaySessions from each pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.DxFeed.Schedule
{
	public class ScheduleParser
	{
		public const char SessionPreMarket = 'p';
		public const char SessionRegular = 'r';
		public const char SessionAftermarket = 'a';
		public const char SessionNoTrading = 'd';
		public const string TradingDays = "td";
		public const string DayEnd = "de";
		public const string DailyResetTime = "rt";
		public const string Holidays = "hd";
		public const string ShortDays = "sd";
		public const string TimeZone = "tz";
		public const string UnknownField = "sds";
		public const string UnknownField1 = "hds";
		public const string Name = "name";
		private readonly Dictionary<string, string> profiles = new Dictionary<string, string>();

		public ScheduleParser(string dataPath)
		{
			// dataPath can be either the schedule file itself or the folder that holds it.
			var path = dataPath.EndsWith(AppSettings.ScheduleFileName)
						   ? dataPath
						   : Path.Combine(dataPath, AppSettings.ScheduleFileName);

			if ( !File.Exists(path) )
			{
				// When the file is missing, the map stays empty and Parse works from the inline
				// text alone.
				this.LogWarn(AppSettings.ScheduleFileNotExistsMessage);

				return;
			}

			var lines = File.ReadLines(path);

			foreach ( var line in lines )
			{
				if ( !line.StartsWith("P:") )
					continue;

				var commaPos = line.IndexOf(',');

				if ( commaPos == -1 )
				{
					this.LogWarn(AppSettings.ScheduleProfilesNotSepareated);

					continue;
				}

				// The name starts at the fourth character, after "P:" and one more character, and
				// ends before the first comma; a repeated name makes Add throw.
				profiles.Add(line.Substring(3, commaPos - 3), line.Substring(commaPos + 1));
			}
		}

		public WorkingHours Parse(string workingHours)
		{
			workingHours = workingHours.Trim();

			const string hoursSeparator = @"(Hours:";
			// The input must contain "(Hours:". For example,
			// "US(Hours:0=r09301600;tz=America/New_York)" gives the profile name "US" and the rest
			// "0=r09301600;tz=America/New_York".
			var hoursSeparatorPos = workingHours.IndexOf(hoursSeparator);
			var profileName = workingHours.Substring(0, hoursSeparatorPos);
			var rest = workingHours.Substring(hoursSeparatorPos + hoursSeparator.Length).TrimEnd(')');

			if ( profiles.TryGetValue(profileName, out var profileValue) )
				rest = profileValue + AppSettings.Comma + rest;

			var value = new WorkingHours(workingHours);

			foreach ( var pair in rest.Split(';') )
			{
				if ( string.IsNullOrWhiteSpace(pair) )
					continue;

				var equalPos = pair.IndexOf('=');
				var key = pair.Substring(0, equalPos);
				var pairValue = pair.Substring(equalPos + 1);

				switch ( key )
				{
					case Name:
						value.Name = pairValue;

						break;
					case TimeZone:
						value.TimezoneName = pairValue;

						break;
					case TradingDays:
						value.TradingDays = pairValue;

						break;
					case DayEnd:
						value.DayEnd = new TimeWithDayOffset(pairValue);

						break;
					case DailyResetTime:
						value.ResetTime = new TimeWithDayOffset(pairValue);

						break;
					default:
						if ( key == ShortDays || key == Holidays || key == UnknownField || key == UnknownField1 )
							break;

						var k = key;

						// Only a single-digit key counts as a day entry; TryAdd keeps the first
						// entry for each day and only logs any later ones.
						if ( int.TryParse(k, out var dayOfWeek) && k.Length == 1 )
						{
							if ( value.Schedule.TryAdd(dayOfWeek, new DaySessions(pairValue)) )
								break;

							this.LogDebug($"{nameof(ScheduleParser)} has DoW = {dayOfWeek} that already exists for ({workingHours})");

							break;
						}

						this.LogWarn($"{nameof(ScheduleParser)} does not support tag {key} for ({workingHours})");

						break;
				}
			}

			// If there is no name pair, the profile name is used instead.
			if ( value.Name == null )
			{
				value.Name = profileName;
			}

			return value;
		}
	}
}
