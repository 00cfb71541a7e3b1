namespace Utils.Common.Settings
{
	using System;

	/// <summary>
	/// A stored value that could not be read: the error, and whether the caller handled it.
	/// </summary>
	public class SettingsErrorEventArgs : EventArgs
	{
		public SettingsErrorEventArgs(Exception error)
		{
			Error = error;
		}

		public Exception Error { get; }

		public bool Handled { get; set; }
	}
}
