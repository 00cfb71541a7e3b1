/*
 * Holds the code-behind for the time-and-price tab, plus a one-way converter that turns a replay
 * player state into a boolean, with optional inversion.
 */
namespace ChartPanels
{
	using System;
	using System.Globalization;
	using System.Windows.Controls;
	using System.Windows.Data;

	using BRARIVIA.Platform.ViewModels;

	/// <summary>
	/// Interaction logic for TimePriceTab.xaml
	/// </summary>
	public sealed partial class TimePriceTab : UserControl
	{
		#region Constructors

		public TimePriceTab()
		{
			InitializeComponent();
		}

		#endregion
	}

	internal sealed partial class ReplayStateConverter : IValueConverter
	{
		private bool _isInverted;

		public bool IsInverted
		{
			get => _isInverted;
			set => _isInverted = value;
		}

		#region Implementation of IValueConverter

		/// <inheritdoc />
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is BRARIVIA.Platform.ViewModels.ReplayPlayer.ReplayPlayerStates state)
			{
				// XOR flips the result when IsInverted is set: a stopped state gives true, or
				// false when inverted. A value that is not a player state gives false whatever
				// IsInverted is.
				return this.IsInverted ^ ReplayStateRules.IsStopped(state);
			}

			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Binding back is unsupported, so this converter works only in one-way bindings.
			throw new NotSupportedException();
		}

		#endregion
	}
}
