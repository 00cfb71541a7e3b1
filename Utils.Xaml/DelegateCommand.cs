namespace Utils.Xaml
{
	using System;
	using System.Windows.Input;

	/// <summary>
	/// A command that runs an action; it can always run.
	/// </summary>
	public class DelegateCommand : ICommand
	{
		private readonly Action execute;

		public DelegateCommand(Action execute)
		{
			this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
		}

		public event EventHandler CanExecuteChanged
		{
			add { }
			remove { }
		}

		public bool CanExecute(object parameter) => true;

		public void Execute(object parameter) => this.execute();
	}
}
