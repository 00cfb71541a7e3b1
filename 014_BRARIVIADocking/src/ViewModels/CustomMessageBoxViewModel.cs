/*
 * Holds the icon, title, message and button commands that a custom message box binds to, raising
 * change notifications for every property except the schema-action map. A copy command passes the
 * title, message and button captions to a Copy method called on this view model.
 */
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;


namespace BRARIVIA.Docking.ViewModels
{
    public class CustomMessageBoxViewModel : ViewModelBase
    {
        private ImageSource image;
        private string title, message;
        private IEnumerable<UICommand> commands;
        private IDictionary<string, Action<Uri>> actions;
        private readonly ICommand copyCommand;
        public CustomMessageBoxViewModel()
        {
            // Created once, so CopyCommand always returns the same instance.
            copyCommand = new DelegateCommand(OnCopy);
        }

        public ImageSource Icon
        {
            get { return image; }
            set { SetProperty(ref image, value, nameof(Icon)); }
        }

        public string Message
        {
            get { return message; }
            set { SetProperty(ref message, value, nameof(Message)); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value, nameof(Title)); }
        }

        public IEnumerable<UICommand> Commands
        {
            get { return commands; }
            set { SetProperty(ref commands, value, nameof(Commands)); }
        }

        public IDictionary<string, Action<Uri>> SchemaActions
        {
            get { return actions; }
            // Plain assignment without SetProperty, so bindings are not notified when the
            // dictionary is replaced.
            set { actions = value; }
        }

        public ICommand CopyCommand => copyCommand;

        private void OnCopy()
        {
            // Null Commands gives an empty caption list, and a command with a null Caption adds a
            // null entry; commands captioned OK and Cancel pass those two strings.
            this.Copy(Title, Message, Commands?.Select(c => c.Caption?.ToString()) ?? new string[0]);
        }


    }
}
