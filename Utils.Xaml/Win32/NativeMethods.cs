/*
 * Declares Win32 window, GDI and keyboard functions for direct use, with the constants and flag
 * enums their parameters take. Nothing here keeps state; each call goes straight to the system.
 */
namespace Utils.Xaml.Win32
{
	using System;
	using System.Runtime.InteropServices;
	using OBVENO.View;

	/// <summary>
	/// The user32 functions that the windows and the keyboard helpers call.
	/// </summary>
	public static class NativeMethods
	{
		/// <summary>
		/// Special hWndInsertAfter values for SetWindowPos that move a window into or out of the
		/// topmost band.
		/// </summary>
		public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
		public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool IsIconic(IntPtr hWnd);

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// Win32 expects the placement structure's length field set to its size before these calls.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags uFlags);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

		/// <summary>
		/// Returns whether the window was visible before, not whether the call succeeded.
		/// </summary>
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		/// <summary>
		/// The buffer must hold 256 bytes, one state per virtual key.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "GetKeyboardState", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool NativeGetKeyboardState(byte[] lpKeyState);

		/// <summary>
		/// With MAPVK_VK_TO_CHAR, returns the unshifted character, zero when the key has none.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern uint MapVirtualKey(uint uCode, MapVirtualKeyMapTypes uMapType);
	}

	/// <summary>
	/// Flags of SetWindowPos.
	/// </summary>
	[Flags]
	public enum SetWindowPosFlags : uint
	{
		/// <summary>
		/// With IgnoreResize and IgnoreMove together the size and position arguments are ignored,
		/// leaving only the z-order change.
		/// </summary>
		IgnoreResize = 0x0001,
		IgnoreMove = 0x0002,
		ShowWindow = 0x0040,
	}

	/// <summary>
	/// Kinds of translation of MapVirtualKey.
	/// </summary>
	public enum MapVirtualKeyMapTypes : uint
	{
		MAPVK_VK_TO_CHAR = 2,
	}

	/// <summary>
	/// Extended window styles.
	/// </summary>
	[Flags]
	public enum WindowExStyles
	{
		WS_EX_APPWINDOW = 0x00040000,
	}
}
