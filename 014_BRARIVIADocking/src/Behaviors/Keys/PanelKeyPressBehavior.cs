/*
 * Routes key and mouse input on a docking LayoutPanel to executor objects attached to the content
 * view of the panel's view model. Each handler first resolves that view through BuildExecutorRoot,
 * which drops input raised inside a DevExpress editor and views whose IsEnabled is false. It then
 * asks the attached executors in order and stops at the first one that reports it acted. The
 * executor that accepts a key down is kept in _keyExecute until the next key up, which goes to
 * that executor alone. Mouse handlers keep tick-count timestamps and ignore events that arrive
 * within 100 ms of one they handled.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.ViewModels.Panels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.Behaviors.Keys
{
	public class PanelKeyPressBehavior : Behavior<LayoutPanel>
	{
		#region KeyExecutors
		/// <summary>
		/// Set on the content view, not on the panel. Its executors are queried in collection
		/// order, and the first one that returns true wins.
		/// </summary>
		public static readonly DependencyProperty ExecutorsProperty = DependencyProperty.RegisterAttached(
			"Executors",
			typeof(KeyExecuteCollection),
			typeof(PanelKeyPressBehavior),
			new PropertyMetadata(null, OnItemsSourceChanged));

		/// <summary>
		/// The first element to receive a collection becomes its Owner. If the same collection is
		/// later assigned elsewhere, the owner stays unchanged. The cast requires the target to be
		/// a FrameworkElement.
		/// </summary>
		private static void OnItemsSourceChanged(DependencyObject c, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is KeyExecuteCollection executeCollection && executeCollection.Owner == null)
			{
				executeCollection.Owner = (FrameworkElement)c;
			}
		}

		public static void SetExecutors(DependencyObject element, KeyExecuteCollection value)
		{
			element.SetValue(ExecutorsProperty, value);
		}

		public static KeyExecuteCollection GetExecutors(DependencyObject element)
		{
			return (KeyExecuteCollection)element.GetValue(ExecutorsProperty);
		}
		#endregion

		#region IsEnabled
		/// <summary>
		/// Defaults to true, so a content view takes part unless it is explicitly set to false.
		/// </summary>
		public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
			"IsEnabled",
			typeof(bool),
			typeof(PanelKeyPressBehavior),
			new PropertyMetadata(true));

		public static void SetIsEnabled(DependencyObject element, bool value)
		{
			element.SetValue(IsEnabledProperty, value);
		}

		public static bool GetIsEnabled(DependencyObject element)
		{
			return (bool)element.GetValue(IsEnabledProperty);
		}
		#endregion

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.PreviewKeyDown += OnAssociatedObjectPreviewKeyDown;
			AssociatedObject.PreviewKeyUp += OnAssociatedObjectPreviewKeyUp;
			AssociatedObject.MouseDoubleClick += OnAssociatedObjectMouseDoubleClick;
			AssociatedObject.MouseUp += OnAssociatedObjectMouseUp;
			AssociatedObject.PreviewMouseDown += OnAssociatedObjectPreviewMouseDown;
		}

		/// <summary>
		/// Removes the same five handlers added in OnAttached, so a detached behavior stops
		/// reacting to the panel's input.
		/// </summary>
		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.PreviewKeyDown -= OnAssociatedObjectPreviewKeyDown;
			AssociatedObject.PreviewKeyUp -= OnAssociatedObjectPreviewKeyUp;
			AssociatedObject.MouseDoubleClick -= OnAssociatedObjectMouseDoubleClick;
			AssociatedObject.MouseUp -= OnAssociatedObjectMouseUp;
			AssociatedObject.PreviewMouseDown -= OnAssociatedObjectPreviewMouseDown;
		}

		/// <summary>
		/// Tests the start node itself and then each visual ancestor up to the root. Returns true
		/// at the first match, and false when the chain ends.
		/// </summary>
		private bool SearchParentsWhere(DependencyObject current, Func<DependencyObject, bool> predicate)
		{
			if (predicate(current))
				return true;

			for (var parent = VisualTreeHelper.GetParent(current); parent is not null; parent = VisualTreeHelper.GetParent(parent))
			{
				if (predicate(parent))
					return true;
			}

			return false;
		}

		private IPanelViewModel GetCurrentPanelViewModel(object c)
		{
			return ((c as LayoutPanel)?.Content as IPanelViewModel);
		}

		/// <summary>
		/// Returns the view whose executors should see the event. Returns null when the source is
		/// not a Visual, lies inside a BaseEdit, the panel content is not an IPanelViewModel, or
		/// the view's IsEnabled is false.
		/// </summary>
		private DependencyObject BuildExecutorRoot(object c, RoutedEventArgs e)
		{
			if (e.OriginalSource is not Visual currentVisual)
			{
				return null;
			}

			// Input that starts anywhere inside an editor yields no root, so typing in an editor
			// never reaches the executors.
			if (SearchParentsWhere(currentVisual, static (ok) => ok is DevExpress.Xpf.Editors.BaseEdit))
			{
				return null;
			}

			if ((c as LayoutPanel)?.Content is IPanelViewModel panel && panel.ContentView is DependencyObject executorRoot && GetIsEnabled(executorRoot))
			{
				return executorRoot;
			}

			return null;
		}

		private void OnAssociatedObjectPreviewKeyDown(object c, KeyEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			var executorRoot = BuildExecutorRoot(c, e);
			if (executorRoot is null)
			{
				return;
			}

			var executors = GetExecutors(executorRoot);
			// If an earlier executor is still held, it gets OnKeyUp with this event before the new
			// one replaces it.
			if (executors?.FirstOrDefault(ex => ex.OnKeyDown(e)) is IKeyExecute ke)
			{
				_keyExecute?.OnKeyUp(e);
				_keyExecute = ke;
				var panel = GetCurrentPanelViewModel(c);
				LoggerHelper.LogInfo(this, "KeyDown: {keyExecutor}, {panel}", ke, panel);
			}

			// The event is marked handled whenever an executor is held, including one kept from an
			// earlier key down that still awaits its key up.
			e.Handled = _keyExecute is not null;
		}

		private void OnAssociatedObjectPreviewKeyUp(object c, KeyEventArgs e)
		{
			// Key up skips BuildExecutorRoot and goes only to the held executor. Its result is
			// discarded, and clearing the field ends the hold.
			if (e.Handled || _keyExecute is null)
			{
				return;
			}

			_keyExecute.OnKeyUp(e);
			_keyExecute = null;
		}

		private void OnAssociatedObjectMouseDoubleClick(object c, MouseButtonEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			// The unchecked uint subtraction stays correct across TickCount wraparound. Example:
			// last 950, now 1030 gives 80, which is at most 100, so the event is ignored; now 1051
			// gives 101, so it proceeds.
			if (unchecked((uint)(Environment.TickCount - _doubleClickTimestamp)) <= DoubleClickTollerance)
				return;

			var executorRoot = BuildExecutorRoot(c, e);
			if (executorRoot is null)
			{
				return;
			}

			var executors = GetExecutors(executorRoot);
			if (executors is null)
			{
				return;
			}

			var keyExecutor = executors.FirstOrDefault(ex => ex.OnDoubleClick(e));
			if (keyExecutor is not null)
			{
				// The timestamp is taken only when an executor acted.
				_doubleClickTimestamp = Environment.TickCount;

				var panel = GetCurrentPanelViewModel(c);
				LoggerHelper.LogInfo(this, "KeyDown: {keyExecutor}, {panel}", keyExecutor, panel);
				e.Handled = true;
			}
		}

		private void OnAssociatedObjectPreviewMouseDown(object c, MouseButtonEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			// Shares _mouseButtonTimestamp with MouseUp, so a handled down also suppresses an up
			// within 100 ms, and the reverse.
			if (unchecked((uint)(Environment.TickCount - _mouseButtonTimestamp)) <= DoubleClickTollerance)
				return;

			var executorRoot = BuildExecutorRoot(c, e);
			if (executorRoot is null)
			{
				return;
			}

			var executors = GetExecutors(executorRoot);
			if (executors is null)
			{
				return;
			}

			var keyExecutor = executors.FirstOrDefault(ex => ex.OnMouseDown(e));
			if (keyExecutor is not null)
			{
				_mouseButtonTimestamp = Environment.TickCount;

				var panel = GetCurrentPanelViewModel(c);
				LoggerHelper.LogInfo(this, "KeyDown: {keyExecutor}, {panel}", keyExecutor, panel);
				e.Handled = true;
			}
		}

		private void OnAssociatedObjectMouseUp(object c, MouseButtonEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			if (unchecked((uint)(Environment.TickCount - _mouseButtonTimestamp)) <= DoubleClickTollerance)
				return;

			var executorRoot = BuildExecutorRoot(c, e);
			if (executorRoot is null)
			{
				return;
			}

			var executors = GetExecutors(executorRoot);
			if (executors is null)
			{
				return;
			}

			var keyExecutor = executors.FirstOrDefault(ex => ex.OnMouseUp(e));
			if (keyExecutor is not null)
			{
				// Same shared timestamp as in PreviewMouseDown.
				_mouseButtonTimestamp = Environment.TickCount;

				var panel = GetCurrentPanelViewModel(c);
				LoggerHelper.LogInfo(this, "KeyDown: {keyExecutor}, {panel}", keyExecutor, panel);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Milliseconds, compared against differences of Environment.TickCount.
		/// </summary>
		private const int DoubleClickTollerance = 100;

		/// <summary>
		/// The executor that accepted the last key down and waits for its key up; null when none is
		/// held.
		/// </summary>
		private IKeyExecute _keyExecute;
		private int _doubleClickTimestamp;
		private int _mouseButtonTimestamp;
	}
}
