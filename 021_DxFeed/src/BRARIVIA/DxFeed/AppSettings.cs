namespace BRARIVIA.DxFeed
{
	/// <summary>
	/// The connector's fixed addresses and the schedule file's name and messages.
	/// </summary>
	internal static class AppSettings
	{
		/// <summary>The token service the login and password go to (see RemoteTokenAuthenticator).</summary>
		public const string StreamAuthUri = "https://tools.dxfeed.com";

		/// <summary>The data servers the connector tells its providers by (GetDxFeedDataProviderName).</summary>
		public const string QuoteUri = "demo.dxfeed.com:7300";

		public const string RmQuoteUri = "tools.dxfeed.com:7300";

		/// <summary>The schedule profiles file in the connector's data folder, a "P:NAME,fields" line a profile.</summary>
		public const string ScheduleFileName = "schedule.txt";

		public const string ScheduleFileNotExistsMessage = "Schedule file does not exist; schedules are read from the trading hours alone";

		public const string ScheduleProfilesNotSepareated = "Schedule profile line without a comma skipped";

		/// <summary>Joins a profile's fields to the trading hours' own; both are lists split at it.</summary>
		public const string Comma = ";";

		public const string OffsetSubString = "Hours: ";
	}
}
