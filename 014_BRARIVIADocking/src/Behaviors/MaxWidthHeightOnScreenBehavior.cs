/*
 * On each Loaded event, limits the control's MaxWidth and MaxHeight to the work area of the screen
 * its window is on, minus the Subtraction attached property. The same Subtraction value is taken
 * from both dimensions, and the result never drops below the control's own minimum size.
 */
using System;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using BRARIVIA.Docking.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace BRARIVIA.Docking.Behaviors;
/// <summary>
/// Поведение устанавливающее максимальную ширину и высоту контрола в зависимости от размера экрана
/// </summary>
public class MaxWidthHeightOnScreenBehavior:Behavior<Control>
{
	public static readonly DependencyProperty SubtractionProperty =
		DependencyProperty.RegisterAttached("Subtraction", typeof(double), typeof(MaxWidthHeightOnScreenBehavior), new PropertyMetadata(0.0));
	

	public static void SetSubtraction(DependencyObject element, double value)
	{
		element.SetValue(SubtractionProperty, value);
	}

	public static double GetSubtraction(DependencyObject element)
	{
		return (double)element.GetValue(SubtractionProperty);
	}

	private void Loaded(object sender, RoutedEventArgs e)
	{
		var control = ((Control)sender);
		// Falls back to the application's main window when the control has no window; if neither
		// exists, the limits are left unchanged.
		var window = Window.GetWindow(control) ?? Application.Current.MainWindow;
		if (window == null) return;
		var rect = window.GetScreenWorkArea();
		// Example: work area width 1920 and Subtraction 100 give MaxWidth 1820, but with MinWidth
		// 2000 the result is 2000.
		control.MaxWidth = Math.Max(rect.Width - GetSubtraction(control), control.MinWidth);
		control.MaxHeight = Math.Max(rect.Height - GetSubtraction(control), control.MinHeight);
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject.Loaded += Loaded;
	}

    protected override void OnDetaching()
    {
		base.OnDetaching();
		AssociatedObject.Loaded -= Loaded;
	}
}
