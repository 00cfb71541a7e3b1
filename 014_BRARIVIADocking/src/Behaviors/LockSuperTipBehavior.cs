/*
 * Adds one extra item to a DevExpress SuperTip while the attached IsLocked property is true, and
 * removes it when IsLocked turns false or the behavior detaches. The added item takes its template
 * from LockContentTemplate when it is created. Its content is bound one-way to LockContent on the
 * SuperTip, so later content changes show without recreating the item. A private attached property
 * remembers the added item for each SuperTip. OnAttached checks it so a second item is not added,
 * and removal uses it to find the exact item.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace BRARIVIA.Docking.Behaviors;

/// <summary>
/// Поведение, добавляющее в <see cref="SuperTip"/> элемент с содержимым блокировки
/// </summary>
public class LockSuperTipBehavior: Behavior<SuperTip>
{
	public static readonly DependencyProperty IsLockedProperty = 
		DependencyProperty.RegisterAttached("IsLocked", typeof(bool), typeof(LockSuperTipBehavior), 
			new PropertyMetadata(false, IsLockedBeforePropertyChanged));

	public static readonly DependencyProperty LockContentProperty =
		DependencyProperty.RegisterAttached("LockContent", typeof(object), typeof(LockSuperTipBehavior),
			new PropertyMetadata(null));

	public static readonly DependencyProperty LockContentTemplateProperty =
		DependencyProperty.RegisterAttached("LockContentTemplate", typeof(DataTemplate), typeof(LockSuperTipBehavior),
			new PropertyMetadata(null));


	/// <summary>
	/// Runs for any element the property is set on, with or without the behavior attached, and
	/// casts it to SuperTip; it runs only on real changes, so setting true twice adds one item.
	/// </summary>
	private static void IsLockedBeforePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var superTip = (SuperTip)d;
		if (e.NewValue is not bool isLocked) return;
		if (isLocked)
		{
			AddLockSuperTip(superTip);
		}
		else
		{
			RemoveLockSuperTip(superTip);
		}
	}

	public static void SetIsLocked(DependencyObject element, bool value)
	{
		element.SetValue(IsLockedProperty, value);
	}

	public static bool GetIsLocked(DependencyObject element)
	{
		return (bool)element.GetValue(IsLockedProperty);
	}

	public static void SetLockContent(DependencyObject element, object value)
	{
		element.SetValue(LockContentProperty, value);
	}

	public static object GetLockContent(DependencyObject element)
	{
		return element.GetValue(LockContentProperty);
	}

	public static void SetLockContentTemplate(DependencyObject element, DataTemplate value)
	{
		element.SetValue(LockContentTemplateProperty, value);
	}

	public static DataTemplate GetLockContentTemplate(DependencyObject element)
	{
		return (DataTemplate)element.GetValue(LockContentTemplateProperty);
	}

	/// <summary>
	/// Holds the item this behavior added to the SuperTip, or null when none is present.
	/// </summary>
	private static readonly DependencyProperty LockSuperTipItemPropety =
		DependencyProperty.RegisterAttached("LockSuperTipItem", typeof(SuperTipItem), typeof(LockSuperTipBehavior),
			new PropertyMetadata(null));

	private static void SetLockSuperTipItem(DependencyObject d, SuperTipItem value)
	{
		d.SetValue(LockSuperTipItemPropety, value);
	}

	private static SuperTipItem GetLockSuperTipItem(DependencyObject d)
	{
		return (SuperTipItem)d.GetValue(LockSuperTipItemPropety);
	}




	protected override void OnAttached()
	{
		base.OnAttached();
		var superTip = AssociatedObject;
		// Skips when unlocked, or when the IsLocked callback already added the item because
		// IsLocked became true before the behavior attached.
		if (GetIsLocked(superTip) == false || GetLockSuperTipItem(superTip) != null) return;
		AddLockSuperTip(superTip);
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		// Removes the item even while IsLocked is still true; nothing happens when no item was
		// added.
		RemoveLockSuperTip(AssociatedObject);
	}

	private static void AddLockSuperTip(SuperTip superTip)
	{
		// The template is read only here, so changing LockContentTemplate later does not update an
		// item that already exists.
		var item = new SuperTipItem() {ContentTemplate = GetLockContentTemplate(superTip)};
		
		item.SetBinding(SuperTipItem.ContentProperty, new Binding()
		{
			Source = superTip,
			Mode = BindingMode.OneWay,
			Path = new PropertyPath(LockContentProperty)
		});
		SetLockSuperTipItem(superTip, item);
		superTip.Items.Add(item);
	}

	private static void RemoveLockSuperTip(SuperTip superTip)
	{
		var item = GetLockSuperTipItem(superTip);
		if (item == null) return;
		SetLockSuperTipItem(superTip, null);
		superTip.Items.Remove(item);
	}
}
