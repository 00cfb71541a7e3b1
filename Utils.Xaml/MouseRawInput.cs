/*
 * Tracks chosen mouse buttons from raw input sent to one window. Start registers the window as a
 * raw input sink and hooks its message loop. Each WM_INPUT then reaches ReadInput, which reads the
 * packet, applies its button flags to the remembered pressed set, masks that to the watched
 * buttons and raises OnMouseStateChanged. Stop unhooks and unregisters; Start resets the pressed
 * set.
 */
namespace Utils.Xaml
{
	using System;
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Interop;

	/// <summary>
	/// Mouse buttons that a <see cref="MouseRawInput"/> watches and reports.
	/// </summary>
	[Flags]
	public enum RawMouseButtons
	{
		None = 0,
		LeftButton = 1,
		RightButton = 2,
		MiddleButton = 4
	}

	/// <summary>
	/// The watched buttons held down after a change, and the cursor position in screen coordinates.
	/// </summary>
	public readonly struct RawMouseState
	{
		public RawMouseState(RawMouseButtons buttons, int x, int y)
		{
			Buttons = buttons;
			X = x;
			Y = y;
		}

		public RawMouseButtons Buttons { get; }

		public int X { get; }

		public int Y { get; }
	}

	/// <summary>
	/// Watches the mouse buttons through Win32 raw input (WM_INPUT) sent to a window, also while the mouse is outside
	/// it, and reports each press or release of the watched buttons.
	/// </summary>
	public sealed class MouseRawInput
	{
		private const int WM_INPUT = 0x00FF;
		private const uint RID_INPUT = 0x10000003;
		private const uint RIM_TYPEMOUSE = 0;
		private const uint RIDEV_INPUTSINK = 0x00000100;
		private const uint RIDEV_REMOVE = 0x00000001;

		private readonly Window _window;
		private readonly RawMouseButtons _buttons;
		private HwndSource _source;
		/// <summary>
		/// Watched buttons held, as learned since Start; a button already down at Start counts as
		/// up until its next press.
		/// </summary>
		private RawMouseButtons _pressed;

		public MouseRawInput(Window window, RawMouseButtons buttons)
		{
			_window = window ?? throw new ArgumentNullException(nameof(window));
			_buttons = buttons;
		}

		public event EventHandler<RawMouseState> OnMouseStateChanged;

		public void Start()
		{
			if (_source != null)
				return;

			// EnsureHandle creates the handle even if the window was never shown, since the
			// input-sink registration needs a target window.
			var handle = new WindowInteropHelper(_window).EnsureHandle();
			var device = new RAWINPUTDEVICE { UsagePage = 0x01, Usage = 0x02, Flags = RIDEV_INPUTSINK, Target = handle };
			if (!RegisterRawInputDevices(new[] { device }, 1, (uint)Marshal.SizeOf<RAWINPUTDEVICE>()))
				throw new InvalidOperationException("Raw mouse input could not be registered: " + Marshal.GetLastWin32Error());

			_pressed = RawMouseButtons.None;
			_source = HwndSource.FromHwnd(handle);
			_source.AddHook(WndProc);
		}

		public void Stop()
		{
			if (_source == null)
				return;

			_source.RemoveHook(WndProc);
			_source = null;
			// Removal uses the same usage pair as Start, with no target window, the form a removal
			// of a registration takes.
			var device = new RAWINPUTDEVICE { UsagePage = 0x01, Usage = 0x02, Flags = RIDEV_REMOVE, Target = IntPtr.Zero };
			RegisterRawInputDevices(new[] { device }, 1, (uint)Marshal.SizeOf<RAWINPUTDEVICE>());
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_INPUT)
				ReadInput(lParam);

			return IntPtr.Zero;
		}

		private void ReadInput(IntPtr rawInput)
		{
			var headerSize = (uint)Marshal.SizeOf<RAWINPUTHEADER>();
			uint size = 0;
			// The first call, with no buffer, only reports the needed size in size; zero means
			// there is nothing to read.
			GetRawInputData(rawInput, RID_INPUT, IntPtr.Zero, ref size, headerSize);
			if (size == 0)
				return;

			var buffer = Marshal.AllocHGlobal((int)size);
			try
			{
				// The second call copies the packet and returns the bytes written; any other
				// count, including the error value, skips the packet.
				if (GetRawInputData(rawInput, RID_INPUT, buffer, ref size, headerSize) != size)
					return;

				var header = Marshal.PtrToStructure<RAWINPUTHEADER>(buffer);
				if (header.Type != RIM_TYPEMOUSE)
					return;

				// The mouse part follows the header directly, at the header's size from the buffer
				// start.
				var mouse = Marshal.PtrToStructure<RAWMOUSE>(buffer + (int)headerSize);
				// Example, watching Left only: a right press sets Right in Apply, but the mask
				// drops it and its flag is unwatched, so nothing is raised; a left press yields
				// Left and raises.
				var pressed = Apply(_pressed, mouse.ButtonFlags) & _buttons;
				// A watched flag with no change in the set, such as a release of a button already
				// counted as up, still raises the event.
				if (pressed == _pressed && (mouse.ButtonFlags & WatchedFlags()) == 0)
					return;

				_pressed = pressed;
				// The position is read when the packet is handled, in screen coordinates, not
				// taken from the packet.
				GetCursorPos(out var point);
				OnMouseStateChanged?.Invoke(this, new RawMouseState(pressed, point.X, point.Y));
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		private ushort WatchedFlags()
		{
			ushort flags = 0;
			if (_buttons.HasFlag(RawMouseButtons.LeftButton)) flags |= 0x0001 | 0x0002;
			if (_buttons.HasFlag(RawMouseButtons.RightButton)) flags |= 0x0004 | 0x0008;
			if (_buttons.HasFlag(RawMouseButtons.MiddleButton)) flags |= 0x0010 | 0x0020;
			return flags;
		}

		/// <summary>
		/// For each button a down flag sets its bit and an up flag then clears it, so a packet
		/// carrying both ends with the button up.
		/// </summary>
		private static RawMouseButtons Apply(RawMouseButtons pressed, ushort flags)
		{
			if ((flags & 0x0001) != 0) pressed |= RawMouseButtons.LeftButton;
			if ((flags & 0x0002) != 0) pressed &= ~RawMouseButtons.LeftButton;
			if ((flags & 0x0004) != 0) pressed |= RawMouseButtons.RightButton;
			if ((flags & 0x0008) != 0) pressed &= ~RawMouseButtons.RightButton;
			if ((flags & 0x0010) != 0) pressed |= RawMouseButtons.MiddleButton;
			if ((flags & 0x0020) != 0) pressed &= ~RawMouseButtons.MiddleButton;
			return pressed;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct RAWINPUTDEVICE
		{
			public ushort UsagePage;
			public ushort Usage;
			public uint Flags;
			public IntPtr Target;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct RAWINPUTHEADER
		{
			public uint Type;
			public uint Size;
			public IntPtr Device;
			public IntPtr WParam;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct RAWMOUSE
		{
			public ushort Flags;
			public ushort Padding;
			public ushort ButtonFlags;
			public ushort ButtonData;
			public uint RawButtons;
			public int LastX;
			public int LastY;
			public uint ExtraInformation;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct CURSORPOINT
		{
			public int X;
			public int Y;
		}

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool RegisterRawInputDevices(RAWINPUTDEVICE[] devices, uint count, uint size);

		[DllImport("user32.dll")]
		private static extern uint GetRawInputData(IntPtr rawInput, uint command, IntPtr data, ref uint size, uint headerSize);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool GetCursorPos(out CURSORPOINT point);
	}
}
