/*
 * Wraps the C runtime memcpy and memset from msvcrt.dll via P/Invoke for raw buffer copies and
 * fills.
 */
namespace System.Windows.Media.Imaging;

using System.Runtime.InteropServices;

public static class NativeMethods
{
	#region Methods

	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
	private static extern unsafe byte* memcpy(byte* dst, byte* src, int count);

	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
	private static extern void memset(IntPtr dst, int filler, int count);

	public static unsafe void CopyUnmanagedMemory(byte* srcPtr, int srcOffset, byte* dstPtr, int dstOffset, int count)
	{
		srcPtr += srcOffset;
		dstPtr += dstOffset;

		// memcpy takes the destination first, so the arguments are reversed relative to this
		// method's parameters.
		memcpy(dstPtr, srcPtr, count);
	}

	public static unsafe void CopyUnmanagedMemory(int* srcPtr, int* dstPtr, int count)
	{
		var dst = (byte*)dstPtr;
		var src = (byte*)srcPtr;

		// The count is in 32-bit values, so 10 copies 40 bytes.
		memcpy(dst, src, count * 4);
	}

	public static void SetUnmanagedMemory(IntPtr dst, int filler, int count)
	{
		// Only the low byte of filler is written to each byte.
		memset(dst, filler, count);
	}

	#endregion
}
