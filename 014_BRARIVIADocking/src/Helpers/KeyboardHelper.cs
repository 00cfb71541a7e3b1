/*
 * Converts between WPF keys and display text such as "Ctrl + Shift + S", reports which keys and
 * mouse buttons are held, and reads a 256-byte native keyboard state buffer. The static
 * constructor builds the name tables and filter set that the conversion, parsing and probing
 * methods share. EqualKeys compares key sets after folding right-hand and alternate keys onto one
 * form, so either Ctrl counts as the same key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;

using BRARIVIA.Docking.Behaviors.Keys;

using Utils.Common;
using Utils.Xaml.Win32;

namespace BRARIVIA.Docking.Helpers
{
	public static class KeyboardHelper
	{
		/// <summary>
		/// Left and right variants share one name, so KeyToString gives the same text for both;
		/// keys not listed fall back to their enum name.
		/// </summary>
		private static readonly Dictionary<Key, string> keyToStringDictionary;
		private static readonly Dictionary<string, Key> stringToKeyDictionary;
		private static readonly HashSet<Key> modifierKeySet;
		/// <summary>
		/// Built on first use by GetDownKeys.
		/// </summary>
		private static readonly Lazy<Key[]> availableKeys;

		static KeyboardHelper ()
		{
			keyToStringDictionary = new Dictionary<Key, string>
			{
				[Key.LeftCtrl] = "Ctrl", [Key.RightCtrl] = "Ctrl",
				[Key.LeftAlt] = "Alt", [Key.RightAlt] = "Alt", [Key.System] = "Alt",
				[Key.LeftShift] = "Shift", [Key.RightShift] = "Shift",
				[Key.LWin] = "Win", [Key.RWin] = "Win",
				[Key.D0] = "0", [Key.D1] = "1", [Key.D2] = "2", [Key.D3] = "3", [Key.D4] = "4",
				[Key.D5] = "5", [Key.D6] = "6", [Key.D7] = "7", [Key.D8] = "8", [Key.D9] = "9",
				[Key.Add] = "+", [Key.OemPlus] = "+", [Key.Subtract] = "-", [Key.OemMinus] = "-",
				[Key.Multiply] = "*", [Key.Divide] = "/", [Key.OemComma] = ",", [Key.OemPeriod] = ".",
				[Key.Return] = "Enter", [Key.Escape] = "Esc", [Key.Prior] = "PageUp", [Key.Next] = "PageDown",
			};

			// Text is read without regard to case or surrounding blanks; the first key of a shared name wins.
			stringToKeyDictionary = new Dictionary<string, Key>(new KeyTextComparer());
			foreach (var pair in keyToStringDictionary)
				stringToKeyDictionary.TryAdd(pair.Value, pair.Key);

			// Keys that only tell how other input was processed, never part of a gesture.
			modifierKeySet = new HashSet<Key> { Key.None, Key.ImeProcessed, Key.DeadCharProcessed };

			// Distinct collapses enum names that share one numeric value, so each key is probed
			// once.
			availableKeys = new Lazy<Key[]>(() => Enum.GetValues(typeof(Key)).Cast<Key>()
				.Where(k => !modifierKeySet.Contains(k) && k != Key.System).Distinct().ToArray());
		}

		/// <summary>
		/// Keys that the keyboard device holds down now.
		/// </summary>
		public static Key[] GetDownKeys (KeyboardDevice keyboardDevice)
		{
			if (keyboardDevice == null) return Array.Empty<Key>();

			// Every available key is probed, and the result follows enum order rather than press
			// order.
			return availableKeys.Value.Where(keyboardDevice.IsKeyDown).ToArray();
		}

		/// <summary>
		/// Mouse buttons that the mouse device holds down now.
		/// </summary>
		public static HotKeyMouseButtons[] GetDownButtons (MouseDevice mouseDevice)
		{
			if (mouseDevice == null) return Array.Empty<HotKeyMouseButtons>();

			// Buttons are checked in a fixed order, and only single-click values are produced
			// here.
			var buttons = new List<HotKeyMouseButtons>();
			if (mouseDevice.LeftButton == MouseButtonState.Pressed) buttons.Add(HotKeyMouseButtons.LeftButton);
			if (mouseDevice.RightButton == MouseButtonState.Pressed) buttons.Add(HotKeyMouseButtons.RightButton);
			if (mouseDevice.MiddleButton == MouseButtonState.Pressed) buttons.Add(HotKeyMouseButtons.MiddleButton);
			if (mouseDevice.XButton1 == MouseButtonState.Pressed) buttons.Add(HotKeyMouseButtons.X1Button);
			if (mouseDevice.XButton2 == MouseButtonState.Pressed) buttons.Add(HotKeyMouseButtons.X2Button);
			return buttons.ToArray();
		}

		/// <summary>
		/// GetHashCode also trims, so texts that Equals treats as equal hash alike; StringToKey
		/// turns away null and blank text before any lookup.
		/// </summary>
		private sealed class KeyTextComparer : IEqualityComparer<string>
		{
			public bool Equals (string x, string y) => string.Equals(x?.Trim(), y?.Trim(), StringComparison.OrdinalIgnoreCase);

			public int GetHashCode (string text) => StringComparer.OrdinalIgnoreCase.GetHashCode(text.Trim());
		}

		/// <summary>
		/// One pressed key read from the native state buffer, holding the WPF key, the buffer index
		/// used as virtual key, the mapped character and the raw state byte.
		/// </summary>
		public readonly struct NativeKeyInfo
		{
			private readonly Key key;
			private readonly byte virtualKey;
			private readonly char c;
			private readonly byte state;

			public NativeKeyInfo(Key key, byte virtualKey, char c, byte state)
			{
				this.key = key;
				this.virtualKey = virtualKey;
				this.c = c;
				this.state = state;
			}

			public Key Key => key;
			public byte VirtualKey => virtualKey;
			public char Char => c;
			public byte State => state;
			public override string ToString () => $"Key={Key}, VirtualKey={VirtualKey}, Char={Char}, State={State}";
		}

		/// <summary>
		/// The read happens when enumeration starts; if it fails the sequence is just empty, unlike
		/// AnyKeyPressed, which throws.
		/// </summary>
		public static IEnumerable<NativeKeyInfo> TryGetNativePressedKeys ()
		{
			const int keyCount = 256;
			var keyStates = new byte[keyCount];

			if (!NativeGetKeyboardState(keyStates)) yield break;

			foreach (var keyInfo in keyStates.ToNativeKeyInfo())
			{
				yield return keyInfo;
			}
		}

		public static string ToDisplayText (this IEnumerable<Key> keys)
		{
			if (keys == null) return null;

			const string separator = " + ";
			// Ordering by GetNativeState puts Ctrl, Alt, Shift and Win first, and Distinct drops
			// repeated names. For example {S, LeftShift, RightCtrl, LeftCtrl} sorts as Ctrl (-5),
			// Ctrl (-5), Shift (-3), S, and the second Ctrl is dropped, giving "Ctrl + Shift + S".
			return string.Join(separator, keys.Where(k => !modifierKeySet.Contains(k))
				.OrderBy(GetNativeState)
				.Select(KeyToString)
				.Distinct());
		}

		public static Key[] DisplayTextToKeys (this string displayText)
		{
			if (displayText.IsNullOrWhiteSpace()) return Array.Empty<Key>();

			return GetKeys(displayText).ToArray();

			IEnumerable<Key> GetKeys (string displayText)
			{
				var current = string.Empty;

				foreach (var c in displayText)
				{
					// A '+' only ends a token that already holds non-blank text, so a '+' at a
					// token's start becomes part of it. For "Ctrl + +", the first '+' ends "Ctrl
					// ", and the second is kept as " +", which parses as the key named "+".
					// Unknown tokens become Key.None.
					if (!current.IsNullOrWhiteSpace() && c == '+')
					{
						yield return current.StringToKey();
						current = string.Empty;
						continue;
					}

					current += c;
				}

				if (!current.IsNullOrWhiteSpace()) yield return current.StringToKey();
			}
		}

		/// <summary>
		/// Throws Win32Exception when the native read fails.
		/// </summary>
		public static bool AnyKeyPressed () => GetNativeKeyboardState().ToNativeKeyInfo().Any();

		/// <summary>
		/// Null on either side gives false. After folding and removing duplicates, equal length
		/// plus containment means equal sets, so {RightCtrl, OemPlus} matches {LeftCtrl, Add}.
		/// </summary>
		public static bool EqualKeys (this IEnumerable<Key> x, IEnumerable<Key> y)
		{
			if (x == null || y == null) return false;

			var xArray = x.ToArrayWithoutDuplicates();
			var yArray = y.ToArrayWithoutDuplicates();

			if (xArray.Length != yArray.Length) return false;

			return xArray.All(xKey => yArray.Contains(xKey));
		}

		public static string KeyToString (this Key key) => keyToStringDictionary.TryGetValue(key, out var value) ? value : key.ToString();

		/// <summary>
		/// The name table is tried before the enum parse so names like "Ctrl", "Esc" or "+"
		/// resolve. The enum parse ignores case. Text that matches neither gives Key.None.
		/// </summary>
		public static Key StringToKey (this string key)
		{
			if (key.IsNullOrWhiteSpace())
				return Key.None;

			if (stringToKeyDictionary.TryGetValue(key, out var value))
				return value;

			if (Enum.TryParse(key, true, out Key enumValue))
				return enumValue;

			return Key.None;
		}

		public static HotKeyMouseButtons ToHotKeys (this System.Windows.Input.MouseButton button, bool doubleClick = false)
		{
			return button switch
			{
				System.Windows.Input.MouseButton.Left => doubleClick ? HotKeyMouseButtons.DoubleLeftButton : HotKeyMouseButtons.LeftButton,
				System.Windows.Input.MouseButton.Right => doubleClick ? HotKeyMouseButtons.DoubleRightButton : HotKeyMouseButtons.RightButton,
				System.Windows.Input.MouseButton.Middle => doubleClick ? HotKeyMouseButtons.DoubleMiddleButton : HotKeyMouseButtons.MiddleButton,
				System.Windows.Input.MouseButton.XButton1 => doubleClick ? HotKeyMouseButtons.DoubleX1Button : HotKeyMouseButtons.X1Button,
				System.Windows.Input.MouseButton.XButton2 => doubleClick ? HotKeyMouseButtons.DoubleX2Button : HotKeyMouseButtons.X2Button,
				_ => HotKeyMouseButtons.None
			};
		}

		/// <summary>
		/// Used only when comparing keys: right-hand modifiers and System become their left-hand
		/// keys, and the main-keyboard plus and minus become the numpad ones.
		/// </summary>
		private static Key ConvertNativeKeyToEditorKey (Key key) => key switch
		{
			Key.RightAlt => Key.LeftAlt,
			Key.RightCtrl => Key.LeftCtrl,
			Key.RightShift => Key.LeftShift,
			Key.System => Key.LeftAlt,
			Key.RWin => Key.LWin,
			Key.OemMinus => Key.Subtract,
			Key.OemPlus => Key.Add,
			_ => key
		};

		private static Key[] ToArrayWithoutDuplicates (this IEnumerable<Key> keys) => keys.Select(ConvertNativeKeyToEditorKey).Distinct().ToArray();

		private static bool NativeGetKeyboardState (byte[] keyboardState)
		{
			if (keyboardState == null)
				throw new ArgumentNullException(nameof(keyboardState));
			// The buffer must be exactly 256 bytes, one per index.
			if (keyboardState.Length != 256)
				throw new ArgumentException($@"|{nameof(keyboardState)}| should be 256 bytes length.", nameof(keyboardState));

			return Utils.Xaml.Win32.NativeMethods.NativeGetKeyboardState(keyboardState);
		}

		private static byte[] GetNativeKeyboardState ()
		{
			var keyboardState = new byte[256];
			if (!NativeGetKeyboardState(keyboardState))
				throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
			return keyboardState;
		}

		/// <summary>
		/// Sort weight for display order: all modifier weights are negative, so they come before
		/// any other key, whose own enum value is used.
		/// </summary>
		private static int GetNativeState (Key key)
		{

			return key switch
			{
				Key.LWin or Key.RWin => -2,
				Key.LeftCtrl or Key.RightCtrl => -5,
				Key.LeftAlt or Key.RightAlt => -4,
				Key.LeftShift or Key.RightShift => -3,
				_ => (int)key
			};
		}

		private static IEnumerable<NativeKeyInfo> ToNativeKeyInfo (this byte[] states)
		{
			// Indices below 7 are skipped, and each index is passed on as the virtual key.
			for (ushort i = 7; i < states.Length; i++)
			{
				byte state = states[i];
				// Only bytes with the high bit (128) set count as pressed.
				if ((state & 128) == 0) continue;

				yield return new NativeKeyInfo(System.Windows.Input.KeyInterop.KeyFromVirtualKey(i), (byte)i,
					(char)NativeMethods.MapVirtualKey(i, MapVirtualKeyMapTypes.MAPVK_VK_TO_CHAR), state);
			}
		}
	}
}
