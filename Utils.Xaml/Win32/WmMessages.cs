namespace Utils.Xaml.Win32
{
	/// <summary>
	/// Window messages the program's windows handle in their hooks.
	/// </summary>
	public enum WmMessages
	{
		WM_QUERYENDSESSION = 0x0011,
		WM_ENDSESSION = 0x0016,
	}
}
