namespace Utils.Xaml.Win32
{
	using System;

	/// <summary>
	/// Why the session ends, as WM_QUERYENDSESSION and WM_ENDSESSION carry it in lParam
	/// (ENDSESSION_* flags; none set means shutdown or restart).
	/// </summary>
	[Flags]
	public enum EndSession : long
	{
		Shutdown = 0,
		CloseApp = 0x00000001,
		Critical = 0x40000000,
		Logoff = 0x80000000,
	}
}
