namespace Utils.Common.Settings.Exceptions
{
	using System;

	/// <summary>
	/// Stored settings that cannot be read back.
	/// </summary>
	public class SettingsDeserializationException : Exception
	{
		public SettingsDeserializationException(string message)
			: base(message)
		{
		}
	}
}
