/*
 * Turns key presses in a DevExpress button editor into a shortcut string stored in EditValue,
 * optionally combined with a mouse button. On key down, the held keys (or only the pressed key
 * when AllowSingleKey is set) are formatted and written to EditValue. The value seen at the start
 * of the gesture is kept in OldShortcut so a failed conversion can restore it. Parsing EditValue
 * updates CurrentMouseButton, and changing CurrentMouseButton rewrites EditValue, so the two stay
 * in step.
 */
#nullable enable
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Docking.Helpers;
using Utils.Common;

namespace ChartPanels {
	internal sealed class HotKeyEdit : ButtonEdit {

		public HotKeyEdit() {
			CommandBindings.Add(new CommandBinding(
			ClearCommand, OnClearExecuted, CanClear));
			// ShowMouseMenu is enabled only while MouseMenu holds a value; marking the query
			// handled stops it routing further.
			CommandBindings.Add(new CommandBinding(
			ShowMouseMenuCommand, OnShowMouseMenuExecuted,
			(d, s) => {
				s.CanExecute = MouseMenu != null;
				s.Handled = true;
			}));
			// Keeps CurrentMouseButton matched to any text typed, set or cleared.
			EditValueChanged += OnEditValueChanged;
		}

		private	static readonly RoutedCommand				clearCommand	= new RoutedCommand(EmbeddedStringLoader.Lookup(1805331229), typeof(HotKeyEdit));
		
		private	static readonly RoutedCommand				showMouseMenuCommand	= new RoutedCommand(EmbeddedStringLoader.Lookup(1805331436), typeof(HotKeyEdit));

		public static readonly DependencyProperty	OldShortcutProperty	= DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805331392), typeof(string), typeof(HotKeyEdit), new PropertyMetadata(null));

		public	static readonly DependencyProperty			AllowSingleKeyProperty	= DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805331414), typeof(bool), typeof(HotKeyEdit), new PropertyMetadata(false));

		/// <summary>
		/// A change here calls ApplyMouseButton, which rewrites EditValue; OnEditValueChanged then
		/// sets this property from the parsed text, and setting an equal value raises no further
		/// change.
		/// </summary>
		public	static readonly DependencyProperty			CurrentMouseButtonProperty	= DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805331371), typeof(HotKeyMouseButtons?), typeof(HotKeyEdit), new PropertyMetadata(null, OnCurrentMouseButtonChanged));
		
		public	static readonly DependencyProperty			MouseMenuProperty	= DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805331328), typeof(IPopupControl), typeof(HotKeyEdit), new PropertyMetadata(null));
		
		/// <summary>
		/// Set on the popup menu in OnShowMouseMenuExecuted so the menu's items can reach the
		/// editor that opened it.
		/// </summary>
		public	static readonly DependencyProperty			EditorProperty	= DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805331344), typeof(HotKeyEdit), typeof(HotKeyEdit), new PropertyMetadata(null));
		
		public	static RoutedCommand				ClearCommand		{
			get { 
				return clearCommand; 
			}
		}

		public	static RoutedCommand				ShowMouseMenuCommand		{
			get { 
				return showMouseMenuCommand; 
			}
		}

		public	string?				OldShortcut		{
			get { 
				return (string?)GetValue(OldShortcutProperty); 
			}
			set { 
				SetValue(OldShortcutProperty, value);
			}
		}

		public bool AllowSingleKey {
			get { return (bool)GetValue(AllowSingleKeyProperty); }
			set { SetValue(AllowSingleKeyProperty, value); }
		}

		private static void OnCurrentMouseButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs s) {
			((HotKeyEdit)d).ApplyMouseButton(s.NewValue as HotKeyMouseButtons?);
		}

		public HotKeyMouseButtons? CurrentMouseButton {
			get { return (HotKeyMouseButtons?)GetValue(CurrentMouseButtonProperty); }
			set { SetValue(CurrentMouseButtonProperty, value); }
		}

		public	IPopupControl?				MouseMenu		{
			get { 
				return (IPopupControl?)GetValue(MouseMenuProperty); 
			}
			set { 
				SetValue(MouseMenuProperty, value); 
			}
		}

		public	static void								SetEditor(DependencyObject d, HotKeyEdit s) {
			d.SetValue(EditorProperty, s); 
		}

		public	static HotKeyEdit				GetEditor(DependencyObject d) {
			return (HotKeyEdit)d.GetValue(EditorProperty);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs d) {
			// Saves the value from before this gesture so the catch below can restore it; it is
			// cleared in OnPreviewKeyUp once no key is down.
			if (OldShortcut.IsNullOrWhiteSpace()) {
				OldShortcut = EditValue as string;
			}

			try {
				// Auto-repeat events are swallowed so holding a key does not rewrite the value
				// over and over.
				if (d.IsRepeat) {
					d.Handled = true;
					return;
				}
				Key key = d.Key;
				switch (key) {
				// None, Escape, the Windows keys and NoName skip the capture and reach the base
				// handler unchanged.
				case Key.None:
				case Key.Escape:
					break;
				default:
					if (key == Key.LWin || key == Key.RWin || key == Key.NoName) {
						break;
					}

					// With AllowSingleKey, pressing S while Ctrl is held records only S; otherwise
					// both down keys plus the current mouse button are recorded.
					string text = AllowSingleKey ? GetSingleKeyText(d) : GetKeysText(d.KeyboardDevice);
					EditValue = text;
					d.Handled = true;
					break;
				}
			} catch {
				EditValue = OldShortcut;
			}

			base.OnPreviewKeyDown(d);
		}

		protected override void OnPreviewKeyUp(KeyEventArgs d) {
			// The gesture ends only when the last key is released: the saved value is dropped and
			// focus moves to the previous element.
			if (!KeyboardHelper.AnyKeyPressed()) {
				ClearValue(OldShortcutProperty);
				MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
			}

			d.Handled = true;
			base.OnPreviewKeyUp(d);
		}

		private void OnShowMouseMenuExecuted(object d, ExecutedRoutedEventArgs s) {
			// Only a PopupMenu is shown, anchored to the element that raised the command; other
			// IPopupControl kinds are ignored.
			if (MouseMenu is PopupMenu popupMenu && s.OriginalSource is UIElement target) {
				SetEditor(popupMenu, this);
				popupMenu.ShowPopup(target);
			}
		}

		private void OnEditValueChanged(object d, EditValueChangedEventArgs s) {
			if (s.NewValue is string text) {
				// The TryParse result flag is not checked; the button is read from result either
				// way.
				HotKeyData.TryParse(text, out var result);
				CurrentMouseButton = result.MouseButton;
			}
		}

		private string GetSingleKeyText(KeyEventArgs d) {
			// For IME, dead-char and System (Alt-combined) input, Key holds a placeholder, so the
			// real key is read from its own property.
			return d.Key switch {
				Key.ImeProcessed => KeyboardHelper.KeyToString(d.ImeProcessedKey), 
				Key.DeadCharProcessed => KeyboardHelper.KeyToString(d.DeadCharProcessedKey), 
				Key.System => KeyboardHelper.KeyToString(d.SystemKey), 
				_ => KeyboardHelper.KeyToString(d.Key), 
			};
		}

		private void CanClear(object d, CanExecuteRoutedEventArgs s) {
			// A null EditValue gives false through the ?? fallback, as does blank text.
			s.CanExecute = !EditValue?.ToString().IsNullOrWhiteSpace() ?? false;
		}

		private void OnClearExecuted(object d, ExecutedRoutedEventArgs s) {
			// An empty string rather than null keeps OnEditValueChanged parsing it.
			EditValue = string.Empty;
		}

		private string GetKeysText(KeyboardDevice d) {
			var hotKeyData = new HotKeyData {
				Keys = KeyboardHelper.GetDownKeys(d).ToArray(),
				MouseButton = CurrentMouseButton
			};
			return hotKeyData.ToString();
		}
		
		private void ApplyMouseButton(HotKeyMouseButtons? d) {
			// Non-string values, including null, leave the editor unchanged.
			if (!(EditValue is string text)) {
				return;
			}

			// Parseable text keeps its keys and gets only the new button; otherwise the text is
			// replaced by a value holding just the button.
			if (HotKeyData.TryParse(text, out var result)) {
				result.MouseButton = d;
			} else {
				result = new HotKeyData {
					MouseButton = d
				};
			}

			EditValue = result.ToString();
			MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
		}
	}
}
