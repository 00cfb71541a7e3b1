/*
 * Serializable holder for a Win32 window placement record.
 */
using System;
using System.Runtime.InteropServices;

namespace OBVENO.View;

[Serializable]
public sealed class WindowPlacementPosition
{
	public WINDOWPLACEMENT Placement;
}

/// <summary>
/// Sequential layout keeps the fields in declared order so the struct matches the native layout for
/// interop.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct WINDOWPLACEMENT
{
	public int length;
	public int flags;
	public int showCmd;
	public POINT minPosition;
	public POINT maxPosition;
	public RECT normalPosition;
}
