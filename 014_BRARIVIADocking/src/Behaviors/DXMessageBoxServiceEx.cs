/*
 * Implements the message box service by showing a DXMessageBox, converting the DevExpress MVVM
 * button, icon and result enums to WPF message box enums and the chosen result back again.
 * Optional commands run before and after the box, each with a null parameter and only when
 * CanExecute(null) returns true.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;

namespace BRARIVIA.Docking.Behaviors
{
    public class DXMessageBoxServiceEx : ServiceBase, IMessageBoxService
    {
        public static readonly DependencyProperty PreShowCommandProperty = DependencyProperty.Register("PreShowCommand", typeof(ICommand), typeof(DXMessageBoxServiceEx));
        public static readonly DependencyProperty PostShowCommandProperty = DependencyProperty.Register("PostShowCommand", typeof(ICommand), typeof(DXMessageBoxServiceEx));
        public static readonly DependencyProperty OwnerProperty = DependencyProperty.Register("Owner", typeof(Window), typeof(DXMessageBoxServiceEx));
        
        public MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        {
            if (PreShowCommand?.CanExecute(null) == true)
                PreShowCommand.Execute(null);
            // An explicitly set Owner takes precedence over the element the service is attached
            // to.
            var ownerWindow = Owner ?? base.AssociatedObject;
            var result = DXMessageBox.Show(ownerWindow, messageBoxText, caption, MessageBoxEnumsConverter.ToMessageBoxButton(button), MessageBoxEnumsConverter.ToMessageBoxImage(icon), MessageBoxEnumsConverter.ToMessageBoxResult(defaultResult));
            var messageResult = MessageBoxEnumsConverter.ToMessageResult(result);
            // DXMessageBox.Show returns only after the box closes, so this command runs after the
            // user has answered.
            if (PostShowCommand?.CanExecute(null) == true)
                PostShowCommand.Execute(null);
            return messageResult;

        }
        public ICommand PreShowCommand
        {
            get { return (ICommand)GetValue(PreShowCommandProperty); }
            set { SetValue(PreShowCommandProperty, value); }
        }
        public ICommand PostShowCommand
        {
            get { return (ICommand)GetValue(PostShowCommandProperty); }
            set { SetValue(PostShowCommandProperty, value); }
        }
        public Window Owner
        {
            get { return (Window)GetValue(OwnerProperty); }
            set { SetValue(OwnerProperty, value); }
        }
    }
}
