namespace Utils.Common.Logging
{
	using System;

	/// <summary>
	/// A source that takes stored settings and finds among them those of a child by its id.
	/// </summary>
	public interface ISettingsSource<T>
	{
		void SetSourceSettings(T settings);

		T SearchSettingsById(Guid id);
	}
}
