/*
 * Sends keyboard and mouse-button input to a collection of key executors attached to a window. On
 * attach it subscribes to the input manager's pre-processing and takes the window's Executors
 * collection. It then keeps that collection's framework elements on the window's data context.
 * Unless a modal loop is active, each key press or mouse-button event goes to the executors in
 * order until one reports it handled, and that result marks the event handled.
 */
namespace ChartPanels;

using DevExpress.Mvvm.UI.Interactivity;
using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Docking.Helpers;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

internal sealed class WindowKeyExecuteBehavior : Behavior<Window>
{
#pragma warning disable SA1600
	/// <summary>
	/// The default metadata holds one collection instance, shared by every window that never sets
	/// its own.
	/// </summary>
	public static readonly DependencyProperty ExecutorsProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805332211), typeof(KeyExecuteCollection), typeof(WindowKeyExecuteBehavior), new FrameworkPropertyMetadata(new KeyExecuteCollection()));
#pragma warning restore SA1600

	private KeyExecuteCollection _executors;

	public static void SetExecutors(
		DependencyObject element,
		KeyExecuteCollection value)
	{
		element.SetValue(ExecutorsProperty, value);
	}

	public static KeyExecuteCollection GetExecutors(DependencyObject element)
	{
		return (KeyExecuteCollection)element.GetValue(ExecutorsProperty);
	}

	protected override void OnAttached()
	{
		KeyExecuteCollection keyExecuteCollection = default;

		base.OnAttached();
		// This handler belongs to the global input manager, not to the window, so detaching must
		// remove it.
		InputManager.Current.PreProcessInput += OnPreProcessInput;

		Window associatedObject = this.AssociatedObject;
		// Executors is read only once, here, so a value set on the window later is not picked up.
		KeyExecuteCollection executors = GetExecutors(associatedObject);

		if (executors is not null)
		{
			keyExecuteCollection = executors;
			_executors = keyExecuteCollection;
		}

		associatedObject.DataContextChanged += OnDataContextChanged;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		InputManager.Current.PreProcessInput -= OnPreProcessInput;
	}

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		object newValue = e.NewValue;

		// A null new data context leaves the executors' current context in place.
		if (newValue is null || _executors is null)
			return;

		foreach (FrameworkElement item in _executors.OfType<FrameworkElement>())
		{
			item.DataContext = newValue;
		}
	}

	private void OnPreProcessInput(object sender, PreProcessInputEventArgs e)
	{
		KeyEventArgs keyEvent;
		MouseButtonEventArgs mouseButtonEvent = null;

		// While a modal dispatcher loop runs, such as a dialog shown with ShowDialog, no input
		// reaches the executors.
		if (ComponentDispatcher.IsThreadModal)
			return;

		InputEventArgs stagingItem = e.StagingItem.Input;

		keyEvent = stagingItem as KeyEventArgs;
		if (keyEvent is null)
		{
			mouseButtonEvent = stagingItem as MouseButtonEventArgs;

			if (mouseButtonEvent is null)
				return;
		}

		if (keyEvent is not null)
		{
			// Key releases pass through untouched, but mouse-button events are processed whether
			// pressed or released.
			if (keyEvent.IsDown)
				keyEvent.Handled = ProcessKeyDown(keyEvent);
		}
		else
		{
			mouseButtonEvent.Handled = ProcessMouseDown(mouseButtonEvent);
		}
	}

	private bool ProcessMouseDown(MouseButtonEventArgs args)
	{
		GetHotKeyData(Keyboard.PrimaryDevice, args.MouseDevice);
		KeyExecuteCollection keyExecuteCollection = _executors;

		if (keyExecuteCollection is null)
			return false;

		// Если сработала команда при нажатии, то ввод будет обработан, поэтому выполнять вторую не будем.
		return keyExecuteCollection.Any(delegate(IKeyExecute executor)
		{
			return executor.OnMouseDown(args);
		});
	}

	private bool ProcessKeyDown(KeyEventArgs args)
	{
		KeyExecuteCollection keyExecuteCollection = _executors;

		if (keyExecuteCollection is null)
			return false;

		// Если сработала команда при нажатии, то ввод будет обработан, поэтому выполнять вторую не будем.
		return keyExecuteCollection.Any(delegate(IKeyExecute executor)
		{
			return executor.OnKeyDown(args);
		});
	}

	private HotKeyData GetHotKeyData(KeyboardDevice keyboard, MouseDevice mouse)
	{
		HotKeyMouseButtons[] mouseButtons;

		var data = new HotKeyData { Keys = KeyboardHelper.GetDownKeys(keyboard) };

		HotKeyMouseButtons[] downButtons = KeyboardHelper.GetDownButtons(mouse);
		mouseButtons = downButtons;

		// A button is recorded only when exactly one is down; with none or several, it is null.
		data.MouseButton = mouseButtons is not null && mouseButtons.Length == 1 ? mouseButtons[0] : null;

		return data;
	}
}
