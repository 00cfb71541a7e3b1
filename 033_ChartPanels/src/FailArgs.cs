using System;

namespace Utils.Common.AutomaticUpdater
{
	/// <summary>
	/// Why an update check, download or install failed, with a link to get the version by hand.
	/// </summary>
	public class FailArgs : EventArgs
	{
		public string ErrorTitle { get; set; }

		public string ErrorMessage { get; set; }

		public string Link { get; set; }

		public string LinkTitle { get; set; }

		/// <summary>
		/// The update needs a newer .NET Framework (4.6) than the machine has.
		/// </summary>
		public bool Net46Required { get; set; }
	}
}
