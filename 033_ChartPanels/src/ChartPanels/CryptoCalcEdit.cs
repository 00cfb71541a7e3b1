/*
 * Numeric popup calculator editor that switches between a whole-number mode and a crypto mode with
 * fractional steps. Changing LotSize or IsCrypto runs OnLotSizeChanged, which either derives step,
 * precision, mask and minimum from the lot size or falls back to the fixed defaults in
 * UpdateState. A nested edit strategy then uses Increment for mouse-wheel steps and MinValue to
 * raise values that are too small. A routed command resets the popup calculator, which is reached
 * through a non-public field read by reflection.
 */
using System;
using System.Windows;
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.EditStrategy;

namespace ChartPanels
{
    internal sealed class CryptoCalcEdit : PopupCalcEdit
	{
		#region static

		/// <summary>
		/// Shared by every instance; each editor binds it to Button_Command in its constructor.
		/// </summary>
		private static readonly RoutedCommand _buttonCommand = new();

		public static readonly DependencyProperty IncrementProperty =
			DependencyProperty.Register(nameof(Increment), typeof(decimal),
				typeof(CryptoCalcEdit), new PropertyMetadata(1.0m));

		public static readonly DependencyProperty MinValueProperty =
			DependencyProperty.Register(nameof(MinValue), typeof(decimal?),
				typeof(CryptoCalcEdit), new PropertyMetadata(null));

		public static readonly DependencyProperty IsCryptoProperty =
			DependencyProperty.Register(nameof(IsCrypto), typeof(bool),
				typeof(CryptoCalcEdit), new PropertyMetadata(false, OnValuesChanged));

		/// <summary>
		/// Holds the decimal value from before whole-number rounding, so a later UpdateState call
		/// can restore it.
		/// </summary>
		public static readonly DependencyProperty OldEditValueProperty =
			DependencyProperty.Register(nameof(OldEditValue), typeof(object),
				typeof(CryptoCalcEdit), new PropertyMetadata(null));

		public static readonly DependencyProperty LotSizeProperty =
			DependencyProperty.Register(nameof(LotSize), typeof(decimal?),
				typeof(CryptoCalcEdit), new PropertyMetadata(null, OnLotSizeChanged));
		#endregion

		public static RoutedCommand ButtonCommand => _buttonCommand;

        public decimal Increment
		{
			get => (decimal)GetValue(IncrementProperty);
			set => SetValue(IncrementProperty, value);
		}

		public decimal? MinValue
		{
			get => (decimal?)GetValue(MinValueProperty);
			set => SetValue(MinValueProperty, value);
		}

		/// <summary>
		/// Runs when IsCrypto changes and reapplies the current LotSize, so the editor's state
		/// follows the new flag.
		/// </summary>
		private static void OnValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var editor = (CryptoCalcEdit)d;
			editor.OnLotSizeChanged(editor.LotSize);
		}

		public bool IsCrypto
		{
			get => (bool)GetValue(IsCryptoProperty);
			set => SetValue(IsCryptoProperty, value);
		}

		public object OldEditValue
		{
			get => GetValue(OldEditValueProperty);
			set => SetValue(OldEditValueProperty, value);
		}
		
		private static void OnLotSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((CryptoCalcEdit)d).OnLotSizeChanged((decimal?)e.NewValue);
		}

		public decimal? LotSize
		{
			get => (decimal?)GetValue(LotSizeProperty);
			set => SetValue(LotSizeProperty, value);
		}
		
		#region Field

        private readonly System.Reflection.FieldInfo _fieldInfo;

        #endregion

        #region Constructor

        public CryptoCalcEdit()
		{
			MaskType = MaskType.Numeric;
			MaskUseAsDisplayFormat = true;
			// Starts in whole-number mode; LotSize is still null here, so the defaults apply.
			UpdateState(false);

			_fieldInfo = typeof(PopupCalcEdit).GetField("calculator", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.CreateInstance);
			CommandBindings.Add(new CommandBinding(ButtonCommand, Button_Command));
		}

        #endregion

        /// <summary>
        /// If the field does not hold a Calculator, nothing happens; otherwise the calculator shows
        /// MinValue, or 0 when no minimum is set.
        /// </summary>
        private void Button_Command(object sender, ExecutedRoutedEventArgs e)
        {
            var calculator = _fieldInfo.GetValue(this) as Calculator;
            if (calculator != null)
                calculator.Value = MinValue ?? 0;
        }

		/// <summary>
		/// With IsCrypto on and a lot size present, the lot size becomes the step, the minimum and
		/// the current value, and its decimal digit count sets precision and mask; if
		/// GetDecimalDigits returns 3 for 0.001, the mask is "D:3". In every other case UpdateState
		/// applies the default state.
		/// </summary>
		private void OnLotSizeChanged(decimal? Val)
		{
            if (IsCrypto && Val.HasValue)
            {
                decimal increment = Val.Value;
                
                Increment = increment;
                int digits = increment.GetDecimalDigits();
                Precision = digits;
                Mask = $"D:{digits}";


                MinValue = increment;
                EditValue = increment;
            }
            else
            {
                UpdateState(IsCrypto);
            }
		}

        /// <summary>
        /// Returns early whenever a lot size is set, so the values below apply only when LotSize is
        /// null: crypto mode uses step 0.1, minimum 0.000001 and 6 digits; whole-number mode uses
        /// step 1, minimum 1 and no decimals.
        /// </summary>
        private void UpdateState(bool crypto)
        {
            if (LotSize != null)
                return;
            var mask = crypto ? "D" : "N0";
            var increment = crypto ? LotSize ?? 0.1m : 1.0m;
            var minValue = crypto ? LotSize ?? 0.000001m: 1.0m;
            Precision = crypto ? 6 : 0;

            Mask = mask;
            MinValue = minValue;
            Increment = increment;

            // In whole-number mode a decimal value is saved and then rounded to a whole number of
            // at least 1: 2.6 becomes 3, and 0.4 becomes 1.
            if(!crypto && EditValue is decimal)
            {
                var oldValue = (decimal) EditValue;
                OldEditValue = oldValue;
                EditValue = Math.Max(Math.Round(oldValue, 0), 1.0m);
            }
            else if(OldEditValue is decimal)
            {
                // Restores the value saved by the rounding branch.
                EditValue = OldEditValue;
            }
            else
            {
                EditValue = Value;
            }
        }
        #region Overrides
        protected override EditStrategyBase CreateEditStrategy()
        {
            return new CryptoCalcEditStrategy(this);
        }
        #endregion
        
        private sealed class CryptoCalcEditStrategy : CalcEditStrategy 
        {
            private readonly CryptoCalcEdit _editor;

            public CryptoCalcEditStrategy(CryptoCalcEdit editor) 
                : base(editor)
            {
                _editor = editor;
            }

            public override void OnMouseWheel(MouseWheelEventArgs e)
            {
                // Only the sign of the wheel delta counts, so each event moves by exactly one
                // Increment: a delta of -120 with Increment 0.5 lowers Value by 0.5.
                var delta = _editor.Increment * Math.Sign(e.Delta);

                _editor.EditValue = _editor.Value + delta;
            }

            /// <summary>
            /// Decimals below MinValue are raised to it before the base coercion runs; other
            /// values, or a null minimum, leave the input unchanged.
            /// </summary>
            public override object CoerceEditValue(object editValue)
            {
                if(_editor.MinValue is {} minValue && editValue is decimal val)
                    editValue = Math.Max(val, minValue);

                return base.CoerceEditValue(editValue);
            }
        }
    }
}
