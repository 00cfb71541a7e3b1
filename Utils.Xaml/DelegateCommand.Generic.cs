namespace Utils.Xaml
{
	using System;
	using System.Windows.Input;

	/// <summary>
	/// A command that runs an action with its parameter, where the check allows it; WPF asks the
	/// check again whenever it re-evaluates its commands.
	/// </summary>
	public class DelegateCommand<T> : ICommand
	{
		private readonly Action<T> execute;
		private readonly Func<T, bool> canExecute;

		public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
		{
			this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
			this.canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		public bool CanExecute(object parameter) => canExecute == null || canExecute((T)parameter);

		public void Execute(object parameter) => execute((T)parameter);
	}
}
