/*
 * Keeps the caption of the floating group that holds a custom layout panel equal to the active
 * panel's caption. The behavior binds its own IsActive to the panel's IsActive, and each switch to
 * true copies ActualCaption onto the enclosing FloatGroup. Loading also copies it when the group
 * has no caption yet. When LayoutId changes on an active panel, or a new ClosedPanelMessage
 * arrives, Refresh looks through the same float group for another visible panel and makes it
 * active.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.Views.Panels;

namespace BRARIVIA.Docking.Behaviors
{
	public class FloatingWindowTitleBehavior : Behavior<CustomLayoutPanel>
	{
		public static readonly DependencyProperty IconProperty =
			DependencyProperty.Register(
				"Icon",
				typeof(ImageSource),
				typeof(FloatingWindowTitleBehavior),
				new PropertyMetadata(default(ImageSource))
			);


		/// <summary>
		/// Mirror of the panel's IsActive, filled by the binding set in OnAttached; its change
		/// callback is what reacts to activation.
		/// </summary>
		protected static readonly DependencyProperty IsActiveProperty =
			DependencyProperty.Register(
				"IsActive",
				typeof(bool),
				typeof(FloatingWindowTitleBehavior),
				new PropertyMetadata(false, OnIsActiveChanged)
			);

		public static readonly DependencyProperty LayoutIdProperty =
			DependencyProperty.Register(
				"LayoutId",
				typeof(string),
				typeof(FloatingWindowTitleBehavior),
				new PropertyMetadata(default(string),OnLayoutIdChanged)
			);

		/// <summary>
		/// Old and new values are unused; only an active panel triggers a refresh.
		/// </summary>
		private void LayoutIdChanged(string old, string newValue)
		{
			if (AssociatedObject?.IsActive != true)
			{
				return;
			}
			Refresh();
		}

		private void Refresh()
		{
			var parentFloatGroup = AssociatedObject.GetParentFloatGroup();
			if (parentFloatGroup == null) return;
			var panel = GetActivePanel(parentFloatGroup);
			if (panel == null) return;
			panel.IsActive = true;
		}

		/// <summary>
		/// Depth-first search in item order that skips the associated panel and returns the first
		/// LayoutPanel whose view model is an IPanelViewModel with IsVisible set. Nested groups are
		/// searched before later siblings, and null means nothing qualifies. Example: items [this
		/// panel, group[hidden A, visible B], visible C] return B.
		/// </summary>
		private LayoutPanel GetActivePanel(LayoutGroup group)
		{
			BaseLayoutItem current = null;
			LayoutGroup child = null;
			foreach (var item in group.Items)
			{
				current = item;
				if (Equals(current, AssociatedObject)) continue;
				child = current as LayoutGroup;
				if (child != null)
				{
					var childPanel = GetActivePanel(child);
					if (childPanel == null) continue;
					return childPanel;
				}
				if (current is not LayoutPanel panel) continue;
				if (panel.DataContext is ViewModels.Panels.IPanelViewModel vm && vm.IsVisible)
				{
					return panel;
				}
			}
			return null;
		}

		/// <summary>
		/// The message content is not read: any new ClosedPanelMessage value triggers a refresh,
		/// but assigning the same instance again raises no change callback.
		/// </summary>
		private void ClosePanelMessageChanged(ClosedPanelMessage message)
		{
			if (AssociatedObject == null) return;
			Refresh();
		}

		private void WindowLoaded(object sender, RoutedEventArgs e)
		{
			var floatGroup = AssociatedObject.GetParentFloatGroup();
			if (floatGroup == null) return;
			// An existing caption is kept unless this panel is active.
			if (floatGroup.Caption == null)
				floatGroup.Caption = AssociatedObject.ActualCaption;
			if (AssociatedObject.IsActive)
				floatGroup.Caption = AssociatedObject.ActualCaption;
		}

		private void IsActiveChanged(bool active)
		{
			if (!active) return;
			var floatGroup = DevExpress.Xpf.Core.Native.LayoutHelper.FindLayoutOrVisualParentObject<FloatGroup>(
				AssociatedObject, true);

			if (floatGroup == null) return;
			floatGroup.Caption = AssociatedObject.ActualCaption;
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			// Applies the current state at once; the binding below then keeps IsActive following
			// the panel.
			IsActiveChanged(AssociatedObject.IsActive);
			AssociatedObject.Loaded += WindowLoaded;
			BindingOperations.SetBinding(this, IsActiveProperty, new Binding("IsActive")
			{
				Source = AssociatedObject
			});
		}

		protected override void OnDetaching()
		{
			AssociatedObject.Loaded -= WindowLoaded;
			// Clearing the value also removes the binding, so the detached behavior stops reacting
			// to the panel.
			this.ClearValue(IsActiveProperty);
			base.OnDetaching();
		}

		public ImageSource Icon
		{
			get => (ImageSource)GetValue(IconProperty);
			set => SetValue(IconProperty, value);
		}

		private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as FloatingWindowTitleBehavior)?.IsActiveChanged((bool)e.NewValue);
		}

		protected bool IsActive
		{
			get => (bool)GetValue(IsActiveProperty);
			set => SetValue(IsActiveProperty, value);
		}

		private static void OnLayoutIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as FloatingWindowTitleBehavior)?.LayoutIdChanged(e.OldValue?.ToString(), e.NewValue?.ToString());
		}

		public string LayoutId
		{
			get => (string)GetValue(LayoutIdProperty);
			set => SetValue(LayoutIdProperty, value);
		}

		public static readonly DependencyProperty ClosedPanelMessageProperty =
			DependencyProperty.Register("ClosedPanelMessage",
				typeof(ClosedPanelMessage),
				typeof(FloatingWindowTitleBehavior),
				new PropertyMetadata(default(ClosedPanelMessage),OnClosedPanelMessageChanged));

		private static void OnClosedPanelMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as FloatingWindowTitleBehavior)?.ClosePanelMessageChanged(e.NewValue as ClosedPanelMessage);
		}

		public ClosedPanelMessage ClosedPanelMessage
		{
			get => (ClosedPanelMessage)GetValue(ClosedPanelMessageProperty);
			set => SetValue(ClosedPanelMessageProperty, value);
		}

	}
}
