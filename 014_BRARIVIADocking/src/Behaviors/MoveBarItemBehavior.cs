/*
 * Lets a panel header start a docking drag once the left button has been held and moved far
 * enough. Mouse down records a start point on the element, and mouse leave clears it. Mouse move,
 * after at least 5 units of travel, switches the element to Moving, marks it as a header for hit
 * testing, and raises a new preview mouse-down from it. A raw-input listener on the parent window
 * ends the move at the next left-button state change, which restores default hit testing and
 * clears the stored state. Start point and state are private attached properties on each element,
 * while the listener and the moving element are fields of the behavior instance.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Docking.VisualElements;
using BRARIVIA.Docking.Extensions;
using Utils.Xaml;

namespace BRARIVIA.Docking.Behaviors;

/// <summary>
/// Поведение позволяющее идентифицировать перетаскивание элементов типа PanelHeader с заблокированными свойствами AllowDrag 
/// и AllowDrag при условии что в процессе перетаскивания не отжата кнопка мыши задержку
/// </summary>
public class MoveBarItemBehavior: Behavior<FrameworkElement>
{
	private static readonly DependencyProperty StartPointProperty =
		DependencyProperty.RegisterAttached("StartPoint", typeof(Point?), typeof(MoveBarItemBehavior),
			new PropertyMetadata(null));

	private static readonly DependencyProperty MoveStateProperty =
		DependencyProperty.RegisterAttached("MoveState", typeof(MoveState), typeof(MoveBarItemBehavior),
			new PropertyMetadata(MoveState.None));

	/// <summary>
	/// Inherited down the tree and read from the event's original source, so setting it on a
	/// container keeps presses on any of its children from recording a start point.
	/// </summary>
	public static readonly DependencyProperty SkipMovingProperty =
		DependencyProperty.RegisterAttached("SkipMoving", typeof(bool), typeof(MoveBarItemBehavior),
			new FrameworkPropertyMetadata(false,FrameworkPropertyMetadataOptions.Inherits));


	/// <summary>
	/// Created for each drag in the mouse-move handler and stopped at the first button-state change
	/// it reports.
	/// </summary>
	private MouseRawInput mouseRawInput = null;
	/// <summary>
	/// Element currently being moved, used by the raw-input callback, which has no element as
	/// sender.
	/// </summary>
	private FrameworkElement movingFrameworkElement;

	private static void SetStartPoint(DependencyObject d, Point? value)
	{
		d.SetValue(StartPointProperty, value);
	}

	private static Point? GetStartPoint(DependencyObject d)
	{
		return (Point?)d.GetValue(StartPointProperty);
	}

	private static void SetMoveState(DependencyObject d, MoveState value)
	{
		d.SetValue(MoveStateProperty, value);
	}

	private static MoveState GetMoveState(DependencyObject d)
	{
		return (MoveState)d.GetValue(MoveStateProperty);
	}

	public static void SetSkipMoving(DependencyObject element, bool value)
	{
		element.SetValue(SkipMovingProperty, value);
	}

	public static bool GetSkipMoving(DependencyObject element)
	{
		return (bool)element.GetValue(SkipMovingProperty);
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject.PreviewMouseDown += AssociatedObjectOnPreviewMouseDown;
		AssociatedObject.PreviewMouseMove += AssociatedObjectOnPreviewMouseMove;
		AssociatedObject.MouseLeave += AssociatedObjectOnPreviewMouseLeave;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject.PreviewMouseDown -= AssociatedObjectOnPreviewMouseDown;
		AssociatedObject.PreviewMouseMove -= AssociatedObjectOnPreviewMouseMove;
		AssociatedObject.MouseLeave -= AssociatedObjectOnPreviewMouseLeave;
	}

	private void AssociatedObjectOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
	{
		var frameworkElement = (FrameworkElement) sender;
		//Если наш элемент в состоянии как будто мыши нет, то устанавливаем начальную позицию мыши
		if (e.LeftButton != MouseButtonState.Pressed
			|| GetMoveState(frameworkElement) != MoveState.None
			|| GetSkipMoving((DependencyObject)e.OriginalSource)) return;
		// Taken relative to the element itself, so the distance check in the move handler compares
		// points in the same coordinates.
		var mousePosition = e.GetPosition(frameworkElement);
		SetStartPoint(frameworkElement, mousePosition);
	}

	private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
	{
		var frameworkElement = (FrameworkElement) sender;
		//Если уже нажата левая кнопка мыши и мы идентифицируем, что достаточно, то переводим в состояние 
		//когда элемент перетаскивается
		if (e.LeftButton != MouseButtonState.Pressed
			|| GetMoveState(frameworkElement) != MoveState.None) return;
		var startPoint = GetStartPoint(frameworkElement);
		if (startPoint == null) return;

		var p = e.GetPosition(frameworkElement);
		var diff = startPoint.Value - p;
		// Example: start (10,10) and current (13,14) give length 5, which starts the move; current
		// (13,13) gives about 4.24 and is ignored.
		if (diff.Length < 5) return;
		SetMoveState(frameworkElement, MoveState.Moving);
		// The element stays marked as a header for the docking hit test until StopMoving sets it
		// back to Default.
		DockPane.SetHitTestType(frameworkElement, HitTestType.Header);
		SetMoveState(frameworkElement, MoveState.Moving);
		movingFrameworkElement = frameworkElement;

		// Without a layout item or parent window, no listener is started, and the move ends right
		// after the raised mouse-down.
		var parentWindow = DockLayoutManager.GetLayoutItem(frameworkElement)?.GetParentWindow();
		if (parentWindow != null)
		{
			mouseRawInput = new MouseRawInput(parentWindow, RawMouseButtons.LeftButton);
			mouseRawInput.OnMouseStateChanged += MouseRawInputOnOnMouseStateChanged;
			mouseRawInput.Start();
		}

		// Raised as PreviewMouseDown from this element; because the state is already Moving, this
		// behavior's own mouse-down handler returns without recording a new start point.
		var mouseArg = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left)
		{
			RoutedEvent = UIElement.PreviewMouseDownEvent,
			Source = frameworkElement
		};
		frameworkElement.RaiseEvent(mouseArg);
		if (parentWindow == null) StopMoving(frameworkElement);
	}

	/// <summary>
	/// Any reported state change ends the move; the listener is stopped and unsubscribed first, so
	/// it acts at most once for each drag.
	/// </summary>
	private void MouseRawInputOnOnMouseStateChanged(object sender, RawMouseState e)
	{
		mouseRawInput.Stop();
		mouseRawInput.OnMouseStateChanged -= MouseRawInputOnOnMouseStateChanged;
		StopMoving(movingFrameworkElement);
	}

	private void StopMoving(FrameworkElement frameworkElement)
	{
		// Has no effect unless the element is in the Moving state, so repeated calls change
		// nothing.
		if (GetMoveState(frameworkElement) != MoveState.Moving) return;
		frameworkElement.ClearValue(StartPointProperty);
		frameworkElement.ClearValue(MoveStateProperty);
		DockPane.SetHitTestType(frameworkElement, HitTestType.Default);
	}

	private void AssociatedObjectOnPreviewMouseLeave(object sender, MouseEventArgs e)
	{
		var frameworkElement = (FrameworkElement) sender;
		// Leaving the element drops the start point, so the next move needs a new press inside it;
		// the move state is not changed here.
		SetStartPoint(frameworkElement, null);
	}


	/// <summary>
	/// Drag phase for each element, stored in MoveStateProperty and cleared back to None by
	/// StopMoving.
	/// </summary>
	private enum MoveState
	{
		/// <summary>
		/// Отжата левая кнопка мыши, либо элемент не заблокирован на перетаскивание
		/// </summary>
		None,

		/// <summary>
		/// Заблокирован на перетаскивание, но перетаскивается
		/// </summary>
		Moving
	}
}
