/*
 * Runs a command only when it exists and accepts the parameter.
 */
using System.Windows.Input;

public static class CommandExtensions2
{
	public static void ExecuteIfCanExecute(this ICommand source, object parameter)
	{
		if (source?.CanExecute(parameter) == true)
			source.Execute(parameter);
	}
}
