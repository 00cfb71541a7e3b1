namespace Utils.Xaml
{
	using System;
	using System.Windows.Input;

	/// <summary>
	/// A command that runs an action; it can always run, unless given a condition.
	/// </summary>
	public class DelegateCommand : ICommand
	{
		private readonly Action execute;
		private readonly Func<bool> canExecute;

		public DelegateCommand(Action execute)
		{
			this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
		}

		/// <summary>
		/// A command that runs an action when <paramref name="canExecute"/> allows it.
		/// </summary>
		public DelegateCommand(Action execute, Func<bool> canExecute)
			: this(execute)
		{
			this.canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add { if (canExecute != null) CommandManager.RequerySuggested += value; }
			remove { if (canExecute != null) CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;

		public void Execute(object parameter) => this.execute();
	}
}
