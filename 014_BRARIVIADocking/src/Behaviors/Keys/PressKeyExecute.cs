/*
 * Implements a one-shot gesture that runs PressCommand once when the held keys, and for mouse
 * events the changed button, equal KeyGesture. Key down, mouse up and double click each build a
 * HotKeyData from the current input and compare it with the gesture. Mouse down never matches, so
 * a click gesture fires on release.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Docking.Helpers;
using Utils.Common.Collections;

namespace BRARIVIA.Docking.Behaviors.Keys
{
	public class PressKeyExecute : FrameworkElement, IKeyExecute
	{
		public static readonly DependencyProperty KeyGestureProperty = DependencyProperty.Register(
			"KeyGesture",
			typeof(HotKeyData),
			typeof(PressKeyExecute),
			new PropertyMetadata(default(HotKeyData)));

		public static readonly DependencyProperty PressCommandProperty = DependencyProperty.Register(
			"PressCommand",
			typeof(ICommand),
			typeof(PressKeyExecute),
			new PropertyMetadata(null));

		public static readonly DependencyProperty PressCommandParameterProperty = DependencyProperty.Register(
			"PressCommandParameter",
			typeof(object),
			typeof(PressKeyExecute),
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

		public object PressCommandParameter
		{
			get => GetValue(PressCommandParameterProperty);
			set => SetValue(PressCommandParameterProperty, value);
		}

		bool IKeyExecute.OnKeyDown(KeyEventArgs c)
		{
			// Auto-repeat of a held key is ignored, so the command runs only once per press.
			if (c.IsRepeat)
				return false;

			var data = new HotKeyData();
			data.Keys = KeyboardHelper.GetDownKeys(c.KeyboardDevice).CastToArray();
			return ExecuteIfNeed(data);
		}

		/// <summary>
		/// Returns true once the keys still down no longer equal the gesture's keys. Null gesture
		/// keys are compared as an empty set.
		/// </summary>
		bool IKeyExecute.OnKeyUp(KeyEventArgs c)
		{
			var downKeys = KeyboardHelper.GetDownKeys(c.KeyboardDevice);
			return !KeyboardHelper.EqualKeys(downKeys, KeyGesture.Keys ?? Array.Empty<Key>());
		}

		bool IKeyExecute.OnDoubleClick(MouseButtonEventArgs c)
		{
			var data = new HotKeyData()
			{
				Keys = KeyboardHelper.GetDownKeys(InputManager.Current.PrimaryKeyboardDevice).CastToArray(),
				MouseButton = KeyboardHelper.ToHotKeys(c.ChangedButton, true),
			};
			return ExecuteIfNeed(data);
		}

		bool IKeyExecute.OnMouseDown(MouseButtonEventArgs c)
		{
			return false;
		}

		bool IKeyExecute.OnMouseUp(MouseButtonEventArgs c)
		{
			var data = new HotKeyData
			{
				Keys = KeyboardHelper.GetDownKeys(InputManager.Current.PrimaryKeyboardDevice).CastToArray(),
				MouseButton = KeyboardHelper.ToHotKeys(c.ChangedButton, false)
			};
			return ExecuteIfNeed(data);
		}

		/// <summary>
		/// CanExecute is checked before matching. A null or disabled command returns false even for
		/// a matching gesture, which lets later executors try.
		/// </summary>
		private bool ExecuteIfNeed(HotKeyData data)
		{
			if (PressCommand?.CanExecute(PressCommandParameter) != true)
			{
				return false;
			}

			if (KeyGesture.Equals(data))
			{
				PressCommand.Execute(PressCommandParameter);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Renders the gesture, for example when the executor is logged.
		/// </summary>
		public override string ToString() => KeyGesture.ToString();
	}
}
