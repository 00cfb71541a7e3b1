/*
 * Swaps an element's content while a loading splash screen is shown. The value to show is written
 * to the SelectObject attached property. Each behavior of this type attached to the element then
 * handles the change, either at once if the element is loaded or from its Loaded handler.
 * Subclasses supply the abstract GetValue/SetValue pair that reads and writes the actual content.
 * When indicators are allowed, the old content is cleared and the new content assigned in separate
 * Background-priority dispatcher steps, with the splash shown from before the first step until the
 * last.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace BRARIVIA.Docking.Behaviors;

/// <summary>
/// Each closed TElement type registers its own set of dependency properties in the static
/// constructor, so attached values set through one TElement type are not seen by behaviors of
/// another.
/// </summary>
public abstract class ContentLoadingBehaviorBase<TElement> : Behavior<TElement>
    where TElement : FrameworkElement
{
	protected abstract object GetValue(TElement element);

	protected abstract void SetValue(TElement element, object value);

	public static readonly DependencyProperty LoadingDecoratorProperty;
	public static readonly DependencyProperty SelectObjectProperty;
	public static readonly DependencyProperty AutoSearchLoadingDecoratorProperty;
	public static readonly DependencyProperty AllowShowLoadingIndicatorProperty;
	static ContentLoadingBehaviorBase()
	{
		// SelectObject is the only property with a change callback, so setting it is what starts a
		// content swap; AllowShowLoadingIndicator and AutoSearchLoadingDecorator both default to
		// true.
		ContentLoadingBehaviorBase<TElement>.LoadingDecoratorProperty = DependencyProperty.RegisterAttached(aj.rk(-1495318722), typeof(LoadingDecorator), typeof(ContentLoadingBehaviorBase<TElement>), new PropertyMetadata(null));
		ContentLoadingBehaviorBase<TElement>.SelectObjectProperty = DependencyProperty.RegisterAttached(aj.rk(-1495318569), typeof(object), typeof(ContentLoadingBehaviorBase<TElement>), new PropertyMetadata(null, new PropertyChangedCallback(ContentLoadingBehaviorBase<TElement>.OnSelectObjectChanged)));
		ContentLoadingBehaviorBase<TElement>.AutoSearchLoadingDecoratorProperty = DependencyProperty.Register(aj.rk(-1495318584), typeof(bool), typeof(ContentLoadingBehaviorBase<TElement>), new PropertyMetadata(true));
		ContentLoadingBehaviorBase<TElement>.AllowShowLoadingIndicatorProperty = DependencyProperty.RegisterAttached(aj.rk(-1495318549), typeof(bool), typeof(ContentLoadingBehaviorBase<TElement>), new PropertyMetadata(true));
	}

	public static void SetLoadingDecorator(DependencyObject element, LoadingDecorator value)
	{
		element.SetValue(ContentLoadingBehaviorBase<TElement>.LoadingDecoratorProperty, value);
	}

	public static LoadingDecorator GetLoadingDecorator(DependencyObject element)
	{
		return (LoadingDecorator)element.GetValue(ContentLoadingBehaviorBase<TElement>.LoadingDecoratorProperty);
	}

	/// <summary>
	/// Changes made before the element is loaded are ignored here; OnAssociatedObjectLoaded picks
	/// up the pending value once Loaded fires.
	/// </summary>
	private static void OnSelectObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		TElement element = (TElement)d;
		if (element.IsLoaded)
		{
			ContentLoadingBehaviorBase<TElement>.NotifySelectedObjectChanged(element, e.NewValue);
		}
	}

	/// <summary>
	/// Every behavior of this exact generic type attached to the element is notified, so two such
	/// behaviors would each run a swap.
	/// </summary>
	private static void NotifySelectedObjectChanged(TElement element, object newValue)
	{
		foreach (ContentLoadingBehaviorBase<TElement> item in DevExpress.Mvvm.UI.Interactivity.Interaction.GetBehaviors(element).OfType<ContentLoadingBehaviorBase<TElement>>())
		{
			item.SelectedObjectOnChanged(element, newValue);
		}
	}

	public static void SetSelectObject(DependencyObject element, object value)
	{
		element.SetValue(ContentLoadingBehaviorBase<TElement>.SelectObjectProperty, value);
	}

	public static object GetSelectObject(DependencyObject element)
	{
		return element.GetValue(ContentLoadingBehaviorBase<TElement>.SelectObjectProperty);
	}

	public bool AutoSearchLoadingDecorator
	{
		get
		{
			return (bool)GetValue(ContentLoadingBehaviorBase<TElement>.AutoSearchLoadingDecoratorProperty);
		}
		set
		{
			SetValue(ContentLoadingBehaviorBase<TElement>.AutoSearchLoadingDecoratorProperty, value);
		}
	}

	public static void SetAllowShowLoadingIndicator(DependencyObject element, bool value)
	{
		element.SetValue(ContentLoadingBehaviorBase<TElement>.AllowShowLoadingIndicatorProperty, value);
	}

	public static bool GetAllowShowLoadingIndicator(DependencyObject element)
	{
		return (bool)element.GetValue(ContentLoadingBehaviorBase<TElement>.AllowShowLoadingIndicatorProperty);
	}

	/// <summary>
	/// With indicators disabled the value is assigned synchronously; otherwise completion is
	/// asynchronous and callers cannot await it, because the method is async void.
	/// </summary>
	protected virtual async void SelectedObjectOnChanged(TElement element, object newValue)
	{
		bool allowShowLoadingIndicator = GetAllowShowLoadingIndicator(element);
		if (!allowShowLoadingIndicator)
		{
			SetValue(element, newValue);
		}
		else
		{
			var loadingDecorator = GetLoadingDecorator(element);
			// The splash is raised only for a non-null new value, but it is lowered at the end
			// whenever a decorator exists.
			if (loadingDecorator != null && newValue != null)
			{
				loadingDecorator.IsSplashScreenShown = true;
			}
			// Gives queued dispatcher work a chance to run before the content changes.
			DispatcherHelper.DoEvents(1);
			// Clearing to null first is skipped when there is no current content; otherwise the
			// old content is removed in its own Background step before the new one is set.
			if (GetValue(element) != null)
			{
				await element.Dispatcher.BeginInvoke(new Action<TElement>(delegate(TElement t)
				{
					SetValue(t, null);
					DispatcherHelper.DoEvents(1);
				}), DispatcherPriority.Background, element);
			}
			// The assignment uses the captured newValue; the v argument passed to the delegate is
			// not read.
			await element.Dispatcher.BeginInvoke(new Action<TElement, object>(delegate(TElement t, object v)
			{
				SetValue(t, newValue);
				DispatcherHelper.DoEvents(1);
				if (loadingDecorator != null)
				{
					loadingDecorator.IsSplashScreenShown = false;
				}
			}), DispatcherPriority.Background, element, newValue);
		}
	}

	private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
	{
		TElement element = (TElement)sender;
		object selectObject = ContentLoadingBehaviorBase<TElement>.GetSelectObject(element);
		object currentObject = GetValue(element);
		// Reference comparison: an equal but distinct object still triggers a swap, while a null
		// SelectObject never clears existing content.
		if (selectObject == null || currentObject == selectObject)
		{
			return;
		}
		ContentLoadingBehaviorBase<TElement>.NotifySelectedObjectChanged(element, selectObject);
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		// AutoSearchLoadingDecorator is read only here, so changing it after attachment has no
		// effect; an explicit binding on LoadingDecorator is left untouched.
		Binding binding = BindingOperations.GetBinding(base.AssociatedObject, ContentLoadingBehaviorBase<TElement>.LoadingDecoratorProperty);
		if (AutoSearchLoadingDecorator && binding == null)
		{
			// Binds to the nearest ancestor LoadingDecorator (AncestorLevel 1) in the visual tree.
			base.AssociatedObject.SetBinding(ContentLoadingBehaviorBase<TElement>.LoadingDecoratorProperty, new Binding
			{
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(LoadingDecorator), 1)
			});
		}
		base.AssociatedObject.Loaded += OnAssociatedObjectLoaded;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		base.AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
	}
}
