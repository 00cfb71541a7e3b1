/*
 * Clamps a SpinEdit's typed value into a range when the editor loses focus. It uses the editor's
 * own MinValue and MaxValue, and falls back to the attached defaults when those are unset.
 */
using System;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;

namespace ChartPanels;

internal sealed class SpinEditDefaultRangeBehavior : Behavior<SpinEdit>
{
	public static readonly DependencyProperty DefaultMaxValueProperty = DependencyProperty.RegisterAttached("DefaultMaxValue", typeof(decimal?), typeof(SpinEditDefaultRangeBehavior), new PropertyMetadata(null));
	public static readonly DependencyProperty DefaultMinValueProperty = DependencyProperty.RegisterAttached("DefaultMinValue", typeof(decimal?), typeof(SpinEditDefaultRangeBehavior), new PropertyMetadata(null));

	public static void SetDefaultMaxValue(DependencyObject d, decimal? value)
	{
		d.SetValue(DefaultMaxValueProperty, value);
	}


	public static decimal? GetDefaultMaxValue(DependencyObject d)
	{
		return (decimal?)d.GetValue(DefaultMaxValueProperty);
	}

	public static void SetDefaultMinValue(DependencyObject d, decimal? value)
	{
		d.SetValue(DefaultMinValueProperty, value);
	}


	public static decimal? GetDefaultMinValue(DependencyObject d)
	{
		return (decimal?)d.GetValue(DefaultMinValueProperty);
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		// Subscribed on attach and removed on detach, so the editor holds no handler once the
		// behavior is gone.
		AssociatedObject.LostFocus += OnLostFocus;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject.LostFocus -= OnLostFocus;
	}

	private void OnLostFocus(object sender, RoutedEventArgs e)
	{
		var value = (SpinEdit)sender;

		// Reads the displayed text rather than Value, so text that cannot be parsed is left alone.
		if (!decimal.TryParse(value.DisplayText ?? string.Empty, out var currentValue))
			return;

		var max = value.MaxValue ?? GetDefaultMaxValue(value);
		var min = value.MinValue ?? GetDefaultMinValue(value);

		// Max is applied first and its result feeds the min clamp. For example, with max 100 and
		// min 0, text 150 gives 100 and text -5 gives 0.
		if (max != null)
			value.Value = currentValue = Math.Min(currentValue, max.Value);

		if (min != null)
			value.Value = Math.Max(currentValue, min.Value);
	}
}
