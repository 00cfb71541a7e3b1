/*
 * Extends the DevExpress PopupCalcEdit with stepping by Increment and a lower bound, MinValue. A
 * nested edit strategy makes the mouse wheel move the value by one Increment, and it raises
 * decimal edit values up to MinValue before base coercion. Handlers for three static routed
 * commands close the popup, reset the value and step it. The popup opens below the editor and is
 * right-aligned to it.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.EditStrategy;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ChartPanels;

internal sealed class StepPopupCalcEdit : PopupCalcEdit
{
	private sealed class StepCalcEditStrategy : CalcEditStrategy
	{
		private readonly StepPopupCalcEdit owner;

		public StepCalcEditStrategy(StepPopupCalcEdit editor)
			: base(editor)
		{
			owner = editor;
		}

		public override void OnMouseWheel(MouseWheelEventArgs e)
		{
			// Math.Sign reduces any wheel delta to -1, 0 or 1. For example, Value 3, Increment 0.5
			// and a delta of -120 set EditValue to 2.5.
			decimal step = owner.Increment * Math.Sign(e.Delta);
			owner.EditValue = owner.Value + step;
		}

		public override object CoerceEditValue(object value)
		{
			decimal? minValue = owner.MinValue;
			if (minValue.HasValue)
			{
				decimal minimum = minValue.GetValueOrDefault();
				if (value is decimal)
				{
					decimal decimalValue = (decimal)value;
					// With MinValue 0, a typed -3 becomes 0. Non-decimal values and a null
					// MinValue pass unchanged.
					value = Math.Max(decimalValue, minimum);
				}
			}
			return base.CoerceEditValue(value);
		}
	}

	private static readonly RoutedCommand closeCommand = new RoutedCommand();

	private static readonly RoutedCommand resetCommand = new RoutedCommand();

	private static readonly RoutedCommand stepCommand = new RoutedCommand();

	/// <summary>
	/// MinValue defaults to 0, so values are floored at zero unless it is set to null.
	/// </summary>
	public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805329666), typeof(decimal?), typeof(StepPopupCalcEdit), new PropertyMetadata(0m));

	public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805329714), typeof(decimal), typeof(StepPopupCalcEdit), new PropertyMetadata(1.0m));

	public static RoutedCommand CloseCommand => closeCommand;

	public static RoutedCommand ResetCommand => resetCommand;

	public static RoutedCommand StepCommand => stepCommand;

	public decimal? MinValue
	{
		get
		{
			return (decimal?)GetValue(MinValueProperty);
		}
		set
		{
			SetValue(MinValueProperty, value);
		}
	}

	public decimal Increment
	{
		get
		{
			return (decimal)GetValue(IncrementProperty);
		}
		set
		{
			SetValue(IncrementProperty, value);
		}
	}

	private void OnClose(object sender, ExecutedRoutedEventArgs e)
	{
		ClosePopup(PopupCloseMode.Normal);
	}

	private void OnReset(object sender, ExecutedRoutedEventArgs e)
	{
		decimal? minValue = MinValue;
		// Resets to MinValue, or to 0 when MinValue is null.
		base.Value = minValue ?? default(decimal);
	}

	private void OnStep(object sender, ExecutedRoutedEventArgs e)
	{
		// The cast requires the parameter to be a decimal or null. Null steps by +Increment,
		// decimal.MinValue means -Increment, decimal.MaxValue means +Increment, and any other
		// value is used as the step.
		decimal? step = (decimal?)e.Parameter;
		if (!step.HasValue)
		{
			step = Increment;
		}
		if (step == decimal.MinValue)
		{
			step = -Increment;
		}
		if (step == decimal.MaxValue)
		{
			step = Increment;
		}
		decimal steppedValue = base.Value + (step ?? default(decimal));
		// A null MinValue yields decimal.MinValue, so there is no floor. For example, Value 0.5
		// stepped by -1 with MinValue 0 gives 0.
		base.Value = Math.Max(steppedValue, MinValue ?? decimal.MinValue);
	}

	protected override EditStrategyBase CreateEditStrategy()
	{
		return new StepCalcEditStrategy(this);
	}

	protected override void BeforePopupOpened()
	{
		base.BeforePopupOpened();
		((Popup)base.Popup).Placement = PlacementMode.Custom;
		((Popup)base.Popup).CustomPopupPlacementCallback = PlacePopup;
	}

	/// <summary>
	/// The popup's right edge sits 5 units past the editor's right edge, and its top edge is at the
	/// editor's bottom. For a 100x20 editor and a popup 150 wide, the offset is (-45, 20).
	/// </summary>
	private CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point _)
	{
		return new CustomPopupPlacement[1]
		{
			new CustomPopupPlacement(new Point(targetSize.Width + 5.0 - popupSize.Width, targetSize.Height), PopupPrimaryAxis.Vertical)
		};
	}
}
