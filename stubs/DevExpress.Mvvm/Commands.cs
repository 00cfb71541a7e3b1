// Stand-in for DevExpress.Mvvm commands (DelegateCommand, DelegateCommand<T>, AsyncCommand, IDelegateCommand, IAsyncCommand):
// a command runs its action and reports CanExecute from its predicate.
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public interface IDelegateCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }

    public interface ICommand<T> : ICommand
    {
        bool CanExecute(T parameter);
        void Execute(T parameter);
    }

    public interface IAsyncCommand : IDelegateCommand
    {
        bool IsExecuting { get; }
        bool ShouldCancel { get; }
        CancellationTokenSource CancellationTokenSource { get; }
        ICommand CancelCommand { get; }
        Task ExecuteAsync(object parameter);
    }

    public abstract class CommandBase<T> : IDelegateCommand, ICommand<T>
    {
        private readonly bool useCommandManager;
        private EventHandler canExecuteChanged;

        protected CommandBase(bool? useCommandManager)
        {
            this.useCommandManager = useCommandManager ?? true;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (useCommandManager)
                    CommandManager.RequerySuggested += value;
                canExecuteChanged += value;
            }
            remove
            {
                if (useCommandManager)
                    CommandManager.RequerySuggested -= value;
                canExecuteChanged -= value;
            }
        }

        public void RaiseCanExecuteChanged()
        {
            if (useCommandManager)
                CommandManager.InvalidateRequerySuggested();
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public abstract bool CanExecute(T parameter);

        public abstract void Execute(T parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(Convert(parameter));

        void ICommand.Execute(object parameter) => Execute(Convert(parameter));

        private static T Convert(object parameter)
        {
            if (parameter == null)
                return default;
            if (parameter is T value)
                return value;
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
                return (T)(parameter is string s ? Enum.Parse(target, s) : Enum.ToObject(target, parameter));
            TypeConverter converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(parameter.GetType()))
                return (T)converter.ConvertFrom(parameter);
            return (T)System.Convert.ChangeType(parameter, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class DelegateCommand<T> : CommandBase<T>
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null, null)
        {
        }

        public DelegateCommand(Action<T> executeMethod, bool useCommandManager)
            : this(executeMethod, null, useCommandManager)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod, bool? useCommandManager = null)
            : base(useCommandManager)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod;
        }

        public override bool CanExecute(T parameter) => canExecuteMethod == null || canExecuteMethod(parameter);

        public override void Execute(T parameter)
        {
            if (CanExecute(parameter))
                executeMethod(parameter);
        }
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, null, null)
        {
        }

        public DelegateCommand(Action executeMethod, bool useCommandManager)
            : this(executeMethod, null, useCommandManager)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
            : this(execute, canExecute, null)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod, bool? useCommandManager = null)
            : base(_ => executeMethod(), canExecuteMethod == null ? null : _ => canExecuteMethod(), useCommandManager)
        {
            if (executeMethod == null)
                throw new ArgumentNullException(nameof(executeMethod));
        }

        public bool CanExecute() => CanExecute(null);

        public void Execute() => Execute(null);
    }

    public class AsyncCommand<T> : CommandBase<T>, IAsyncCommand, INotifyPropertyChanged
    {
        private readonly Func<T, Task> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;
        private bool isExecuting;
        private bool shouldCancel;
        private CancellationTokenSource cancellationTokenSource;
        private readonly bool allowMultipleExecution;

        public AsyncCommand(Func<T, Task> executeMethod)
            : this(executeMethod, null, null)
        {
        }

        public AsyncCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod, bool allowMultipleExecution, bool? useCommandManager = null)
            : this(executeMethod, canExecuteMethod, useCommandManager)
        {
            this.allowMultipleExecution = allowMultipleExecution;
        }

        public AsyncCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod, bool? useCommandManager = null)
            : base(useCommandManager)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod;
            CancelCommand = new DelegateCommand(Cancel, () => IsExecuting && !ShouldCancel, false);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsExecuting
        {
            get => isExecuting;
            private set
            {
                isExecuting = value;
                OnPropertyChanged(nameof(IsExecuting));
                RaiseCanExecuteChanged();
                ((IDelegateCommand)CancelCommand).RaiseCanExecuteChanged();
            }
        }

        public bool ShouldCancel
        {
            get => shouldCancel;
            private set
            {
                shouldCancel = value;
                OnPropertyChanged(nameof(ShouldCancel));
            }
        }

        public CancellationTokenSource CancellationTokenSource
        {
            get => cancellationTokenSource;
            private set
            {
                cancellationTokenSource = value;
                OnPropertyChanged(nameof(CancellationTokenSource));
            }
        }

        public ICommand CancelCommand { get; }

        public override bool CanExecute(T parameter)
        {
            if (IsExecuting && !allowMultipleExecution)
                return false;
            return canExecuteMethod == null || canExecuteMethod(parameter);
        }

        public override void Execute(T parameter)
        {
            _ = ExecuteAsync(parameter);
        }

        public async Task ExecuteAsync(T parameter)
        {
            if (!CanExecute(parameter))
                return;
            CancellationTokenSource = new CancellationTokenSource();
            ShouldCancel = false;
            IsExecuting = true;
            try
            {
                await executeMethod(parameter);
            }
            finally
            {
                IsExecuting = false;
                ShouldCancel = false;
            }
        }

        Task IAsyncCommand.ExecuteAsync(object parameter) => ExecuteAsync(parameter is T t ? t : default);

        public void Cancel()
        {
            if (!IsExecuting)
                return;
            ShouldCancel = true;
            CancellationTokenSource?.Cancel();
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class AsyncCommand : AsyncCommand<object>
    {
        public AsyncCommand(Func<Task> executeMethod)
            : this(executeMethod, null, null)
        {
        }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute)
            : this(execute, canExecute, null)
        {
        }

        public AsyncCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod, bool? useCommandManager = null)
            : base(_ => executeMethod(), canExecuteMethod == null ? null : _ => canExecuteMethod(), useCommandManager)
        {
        }

        public AsyncCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod, bool allowMultipleExecution, bool? useCommandManager = null)
            : base(_ => executeMethod(), canExecuteMethod == null ? null : _ => canExecuteMethod(), allowMultipleExecution, useCommandManager)
        {
        }

        public Task ExecuteAsync() => ExecuteAsync(null);
    }
}
