// Stand-in for DevExpress.Mvvm.UI window services (DevExpress MVVM framework): services that find the window of the
// element they are attached to, and the view locator that finds views by type name.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// The save-file dialog service a view declares in its markup.
    /// </summary>
    public class SaveFileDialogService : ServiceBase
    {
    }

    public abstract class WindowAwareServiceBase : ServiceBase
    {
        public static readonly DependencyProperty WindowProperty = DependencyProperty.Register(
            nameof(Window), typeof(Window), typeof(WindowAwareServiceBase), new PropertyMetadata(null, (d, e) => ((WindowAwareServiceBase)d).UpdateActualWindow()));

        private Window actualWindow;

        public Window Window
        {
            get => (Window)GetValue(WindowProperty);
            set => SetValue(WindowProperty, value);
        }

        public Window ActualWindow => actualWindow;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
            UpdateActualWindow();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
            base.OnDetaching();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => UpdateActualWindow();

        private void UpdateActualWindow()
        {
            Window window = Window ?? (AssociatedObject as Window) ?? (AssociatedObject == null ? null : Window.GetWindow(AssociatedObject));
            if (ReferenceEquals(window, actualWindow))
                return;
            Window old = actualWindow;
            actualWindow = window;
            OnActualWindowChanged(old);
        }

        protected abstract void OnActualWindowChanged(Window oldWindow);
    }

    public class CurrentWindowService : WindowAwareServiceBase, ICurrentWindowService
    {
        public static readonly DependencyProperty ClosingCommandProperty = DependencyProperty.Register(
            nameof(ClosingCommand), typeof(ICommand), typeof(CurrentWindowService), new PropertyMetadata(null));

        public ICommand ClosingCommand
        {
            get => (ICommand)GetValue(ClosingCommandProperty);
            set => SetValue(ClosingCommandProperty, value);
        }

        protected override void OnActualWindowChanged(Window oldWindow)
        {
            if (oldWindow != null)
                oldWindow.Closing -= OnWindowClosing;
            if (ActualWindow != null)
                ActualWindow.Closing += OnWindowClosing;
        }

        private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ClosingCommand != null && ClosingCommand.CanExecute(e))
                ClosingCommand.Execute(e);
        }

        public void Close() => ActualWindow?.Close();

        public void Hide() => ActualWindow?.Hide();
    }

    public class ViewLocator : IViewLocator
    {
        private static IViewLocator defaultLocator;
        private readonly Assembly[] assemblies;

        public ViewLocator(params Assembly[] assemblies)
        {
            this.assemblies = assemblies;
        }

        public static IViewLocator Default
        {
            get => defaultLocator ??= new ViewLocator(Assembly.GetEntryAssembly());
            set => defaultLocator = value;
        }

        public object ResolveView(string name)
        {
            Type type = ResolveViewType(name);
            // An unknown name gives null in this stub, unlike DevExpress, whose view locator
            // returns a fallback view that reports the type was not found.
            return type == null ? null : Activator.CreateInstance(type);
        }

        public Type ResolveViewType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            return assemblies.Where(a => a != null).SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == name || t.FullName == name);
        }

        public string GetViewTypeName(Type type) => type?.FullName;
    }

    public abstract class ViewServiceBase : ServiceBase
    {
        public static readonly DependencyProperty ViewLocatorProperty = DependencyProperty.Register(
            nameof(ViewLocator), typeof(IViewLocator), typeof(ViewServiceBase), new PropertyMetadata(null));

        public IViewLocator ViewLocator
        {
            get => (IViewLocator)GetValue(ViewLocatorProperty);
            set => SetValue(ViewLocatorProperty, value);
        }

        protected object CreateAndInitializeView(string documentType, object viewModel, object parameter, object parentViewModel)
        {
            return ViewHelper.CreateAndInitializeView(ViewLocator ?? UI.ViewLocator.Default, documentType, viewModel, parameter, parentViewModel);
        }
    }

    public static class MessageBoxEnumsConverter
    {
        public static MessageBoxButton ToMessageBoxButton(MessageButton button) => button switch
        {
            MessageButton.OKCancel => MessageBoxButton.OKCancel,
            MessageButton.YesNo => MessageBoxButton.YesNo,
            MessageButton.YesNoCancel => MessageBoxButton.YesNoCancel,
            _ => MessageBoxButton.OK,
        };

        public static MessageBoxImage ToMessageBoxImage(MessageIcon icon) => icon switch
        {
            MessageIcon.Error or MessageIcon.Hand or MessageIcon.Stop => MessageBoxImage.Error,
            MessageIcon.Question => MessageBoxImage.Question,
            MessageIcon.Exclamation or MessageIcon.Warning => MessageBoxImage.Warning,
            MessageIcon.Information or MessageIcon.Asterisk => MessageBoxImage.Information,
            _ => MessageBoxImage.None,
        };

        public static MessageBoxResult ToMessageBoxResult(MessageResult result) => MessageBoxServiceExtensions.ToMessageBoxResult(result);

        public static MessageResult ToMessageResult(MessageBoxResult result) => MessageBoxServiceExtensions.ToMessageResult(result);
    }
}

namespace DevExpress.Mvvm.UI
{
    using System.Collections.Generic;
    using System.Windows.Media;

    public static class LayoutTreeHelper
    {
        public static IEnumerable<DependencyObject> GetVisualParents(DependencyObject child, DependencyObject stopNode = null)
        {
            DependencyObject current = child == null ? null : Parent(child);
            while (current != null && !ReferenceEquals(current, stopNode))
            {
                yield return current;
                current = Parent(current);
            }
        }

        private static DependencyObject Parent(DependencyObject d)
        {
            if (d is Visual || d is System.Windows.Media.Media3D.Visual3D)
                return VisualTreeHelper.GetParent(d) ?? LogicalTreeHelper.GetParent(d);
            return LogicalTreeHelper.GetParent(d);
        }
    }
}

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// This behavior has an empty body in this stub, so a view that declares it saves and restores
    /// nothing; in DevExpress it persists the window's size, position and state.
    /// </summary>
    public class CurrentWindowSerializationBehavior : ServiceBase
    {
    }
}

namespace DevExpress.Mvvm.UI
{
    public interface IEventArgsConverter
    {
        object Convert(object sender, object args);
    }
}
