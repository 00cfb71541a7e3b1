namespace Utils.Xaml.Win32
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The position a window is moved to, as WM_WINDOWPOSCHANGING and WM_WINDOWPOSCHANGED carry it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WINDOWPOS
	{
		public IntPtr hwnd;
		public IntPtr hwndInsertAfter;
		public int x;
		public int y;
		public int cx;
		public int cy;
		public uint flags;
	}
}
