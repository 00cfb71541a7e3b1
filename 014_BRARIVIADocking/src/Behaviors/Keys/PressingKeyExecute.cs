/*
 * Implements a held gesture: PressCommand runs when input starts matching KeyGesture, and
 * UnpressCommand runs once it stops matching. _pressed records which of the two is due. Key events
 * pair the held keys with the first held mouse button, and mouse events pair the held keys with
 * the changed button, so keyboard and mouse can form one gesture. Double clicks are never handled.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Docking.Helpers;
using Utils.Common.Collections;

namespace BRARIVIA.Docking.Behaviors.Keys
{
	public class PressingKeyExecute : FrameworkElement, IKeyExecute
	{
		public static readonly DependencyProperty KeyGestureProperty = DependencyProperty.Register(
			"KeyGesture",
			typeof(HotKeyData),
			typeof(PressingKeyExecute),
			new PropertyMetadata(default(HotKeyData)));

		public static readonly DependencyProperty PressCommandProperty = DependencyProperty.Register(
			"PressCommand",
			typeof(ICommand),
			typeof(PressingKeyExecute),
			new PropertyMetadata(null));

		public static readonly DependencyProperty UnpressCommandProperty = DependencyProperty.Register(
			"UnpressCommand",
			typeof(ICommand),
			typeof(PressingKeyExecute),
			new PropertyMetadata(null));

		public static readonly DependencyProperty PressCommandParameterProperty = DependencyProperty.Register(
			"PressCommandParameter",
			typeof(object),
			typeof(PressingKeyExecute),
			new PropertyMetadata(null));

		public static readonly DependencyProperty UnpressCommandParameterProperty = DependencyProperty.Register(
			"UnpressCommandParameter",
			typeof(object),
			typeof(PressingKeyExecute),
			new PropertyMetadata(null));

		public HotKeyData KeyGesture
		{
			get => (HotKeyData)GetValue(KeyGestureProperty);
			set => SetValue(KeyGestureProperty, value);
		}

		public ICommand PressCommand
		{
			get => (ICommand)GetValue(PressCommandProperty);
			set => SetValue(PressCommandProperty, value);
		}

		public ICommand UnpressCommand
		{
			get => (ICommand)GetValue(UnpressCommandProperty);
			set => SetValue(UnpressCommandProperty, value);
		}

		public object PressCommandParameter
		{
			get => GetValue(PressCommandParameterProperty);
			set => SetValue(PressCommandParameterProperty, value);
		}

		public object UnpressCommandParameter
		{
			get => GetValue(UnpressCommandParameterProperty);
			set => SetValue(UnpressCommandParameterProperty, value);
		}

		bool IKeyExecute.OnKeyDown(KeyEventArgs c)
		{
			// Repeats are ignored so that holding a key does not re-run PressCommand.
			if (c.IsRepeat)
			{
				return false;
			}

			return ExecuteIfNeed(ResolveKeysFrom(c), false, PressCommand, PressCommandParameter);
		}

		bool IKeyExecute.OnKeyUp(KeyEventArgs c)
		{
			if (c.IsRepeat)
			{
				return false;
			}

			return ExecuteIfNeed(ResolveKeysFrom(c), true, UnpressCommand, UnpressCommandParameter);
		}

		bool IKeyExecute.OnDoubleClick(MouseButtonEventArgs c)
		{
			return false;
		}

		bool IKeyExecute.OnMouseDown(MouseButtonEventArgs c)
		{
			var data = new HotKeyData()
			{
				Keys = KeyboardHelper.GetDownKeys(InputManager.Current.PrimaryKeyboardDevice).CastToArray(),
				MouseButton = KeyboardHelper.ToHotKeys(c.ChangedButton, false),
			};
			return ExecuteIfNeed(data, false, PressCommand, PressCommandParameter);
		}

		bool IKeyExecute.OnMouseUp(MouseButtonEventArgs c)
		{
			var data = new HotKeyData()
			{
				Keys = KeyboardHelper.GetDownKeys(InputManager.Current.PrimaryKeyboardDevice).CastToArray(),
				MouseButton = ResolveMouseButton(c.MouseDevice, KeyboardHelper.ToHotKeys(c.ChangedButton, false))
			};
			return ExecuteIfNeed(data, true, UnpressCommand, UnpressCommandParameter);
		}

		/// <summary>
		/// A press needs an exact match, while an unpress needs a mismatch and an earlier press.
		/// Example with gesture Ctrl+Space: Ctrl down gives {Ctrl}, no match, so it returns false.
		/// Space down gives {Ctrl, Space}, a match, so PressCommand runs and _pressed becomes true.
		/// If {Ctrl} remains down on release, that is a mismatch, so UnpressCommand runs and
		/// _pressed becomes false.
		/// </summary>
		private bool ExecuteIfNeed(HotKeyData data, bool isUnpress, ICommand command, object commandParameter)
		{
			if (_pressed == false && isUnpress)
			{
				return false;
			}

			var isEquals = KeyGesture.Equals(data);
			if (isEquals == false && isUnpress == false || isEquals == true && isUnpress == true)
				return false;

			// True after a press and false after an unpress, so each press is followed by at most
			// one unpress.
			_pressed = isUnpress == false;
			command.TryExecute(commandParameter);
			return true;
		}

		/// <summary>
		/// Adds the first held mouse button, or null when none is held. A key-only gesture
		/// therefore matches only while the mouse state equals its MouseButton.
		/// </summary>
		private HotKeyData ResolveKeysFrom(KeyEventArgs c)
		{
			var data = new HotKeyData();
			data.Keys = KeyboardHelper.GetDownKeys(c.KeyboardDevice).ToArray();
			data.MouseButton = ResolveMouseButton(null);
			return data;
		}

		/// <summary>
		/// Uses the primary mouse device when none is given, and looks only at the first held
		/// button. With no extra button, that first button is returned. With an extra button, it is
		/// returned unless it equals the extra one, which gives null. Example: releasing Middle
		/// while the list starts with Middle gives null, while a list starting with Left gives
		/// Left.
		/// </summary>
		private HotKeyMouseButtons? ResolveMouseButton(MouseDevice mouseDevice, HotKeyMouseButtons? additionMouseButton = default)
		{
			mouseDevice ??= InputManager.Current.PrimaryMouseDevice;
			var buttons = KeyboardHelper.GetDownButtons(mouseDevice);
			if (buttons is not null && buttons.Length > 0)
			{
				if (additionMouseButton.HasValue)
				{
					if (buttons[0] != additionMouseButton.Value)
						return buttons[0];

					return null;
				}

				return buttons[0];
			}

			return null;
		}

		public override string ToString() => KeyGesture.ToString();

		/// <summary>
		/// Set by a matched press and cleared by an unpress; an unpress is refused while it is
		/// false.
		/// </summary>
		private bool _pressed;
	}
}
