/*
 * WPF one-way value converter that turns a strategy state into a localized started or stopped
 * text. The text is long or short depending on a flag taken from the converter parameter or, when
 * that is absent, a stored fallback.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OBVENO.Strategies;
using BRARIVIA.Localization;

internal sealed class StrategyStateConverter : IValueConverter
{
	bool? _macroStatus;
	public bool? GetIsRunningFallback()
	{
		return _macroStatus;
	}

	public void SetIsRunningFallback(bool? macroStatus)
	{
		_macroStatus = macroStatus;
	}

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		StrategyStates state;
		if (value is StrategyStates states)
			state = states;
		else if (value == null)
			return null;
		else
			return value.ToString();

		// A bool parameter wins, then the fallback. If both are null, the value is false, which
		// picks the long message.
		var macroStatus = parameter as bool? ?? GetIsRunningFallback() ?? default;

		switch (state)
		{
			case StrategyStates.Running:
				return !macroStatus ? Strings.StrategyStartedMessage : Strings.StrategyStartedShort;
			case StrategyStates.NotInitialized:
			case StrategyStates.Stopped:
				return !macroStatus ? Strings.StrategyStoppedMessage : Strings.StrategyStoppedShort;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
