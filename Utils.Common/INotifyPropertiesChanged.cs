namespace Utils.Common
{
	using System;

	/// <summary>
	/// An object whose set of properties (not only their values) changes, e.g. with a mode switch: whoever shows
	/// its properties reads them again.
	/// </summary>
	public interface INotifyPropertiesChanged
	{
		event Action PropertiesChanged;
	}
}
