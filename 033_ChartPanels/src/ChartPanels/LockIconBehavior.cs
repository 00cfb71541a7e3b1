/*
 * Adds a left-side button built from the LockIconTemplate attached value to the ButtonEdit this
 * behavior is attached to. The button is visible only while IsLock on that editor is false. The
 * created button is stored in a private attached property on the editor, so OnDetaching can find
 * and remove that same instance.
 */
#nullable enable
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Internal;
using DevExpress.Xpf.Editors.Popups;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;

namespace ChartPanels;

internal sealed class LockIconBehavior : Behavior<ButtonEdit> {
	public	static readonly DependencyProperty				LockIconTemplateProperty	= DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805275283), typeof(DataTemplate), typeof(LockIconBehavior), new PropertyMetadata(null));

	public	static void		SetLockIconTemplate(DependencyObject d, DataTemplate s) {
		d.SetValue(LockIconTemplateProperty, s);
	}

	public	static DataTemplate	GetLockIconTemplate(DependencyObject d) {
		return (DataTemplate)d.GetValue(LockIconTemplateProperty);
	}

	public static readonly DependencyProperty                  IsLockProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805275498), typeof(bool), typeof(LockIconBehavior), new PropertyMetadata(false));

	public	static void		SetIsLock(DependencyObject d, bool s) {
		d.SetValue(IsLockProperty, s);
	}

	public	static bool		GetIsLock(DependencyObject d) {
		return (bool)d.GetValue(IsLockProperty);
	}

	/// <summary>
	/// Holds only the button this behavior added, so detaching leaves the editor's other buttons
	/// alone.
	/// </summary>
	private	static readonly DependencyProperty				LockButtonProperty	= DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805275511), typeof(ButtonInfo), typeof(LockIconBehavior), new PropertyMetadata(null));

	private	static void		SetLockButton(DependencyObject d, ButtonInfo? s) {
		d.SetValue(LockButtonProperty, s);
	}

	private	static ButtonInfo? GetLockButton(DependencyObject d) {
		return (ButtonInfo?)d.GetValue(LockButtonProperty);
	}

	protected override void OnAttached() {
		base.OnAttached();
		// The template is read once here, so it must be set on the editor before attaching; later
		// changes do not reach the button.
		var lockButton = new ButtonInfo {
			Template = GetLockIconTemplate(base.AssociatedObject), IsLeft = true
		};
		// The inverted converter maps IsLock true to not visible and false to visible.
		lockButton.SetBinding(ButtonInfoBase.VisibilityProperty, new Binding {
			Path = new PropertyPath(IsLockProperty),
			Source = base.AssociatedObject,
			Mode = BindingMode.OneWay,
			Converter = new BooleanToVisibilityConverter {
				Inverse = true
			}
		});
		SetLockButton(base.AssociatedObject, lockButton);
		base.AssociatedObject.Buttons.Add(lockButton);
	}
	
	protected override void OnDetaching() {
		base.OnDetaching();
		ButtonInfo? lockButton;
		// The stored reference is cleared before removal; if none was stored, removal is skipped.
		if ((lockButton = GetLockButton(base.AssociatedObject)) != null) {
			SetLockButton(base.AssociatedObject, null);
			base.AssociatedObject.Buttons.Remove(lockButton);
		}
	}
}
