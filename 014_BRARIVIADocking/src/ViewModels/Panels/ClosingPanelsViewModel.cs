using DevExpress.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BRARIVIA.Docking.Extensions;
using Utils.Common;
using Autofac;
using BRARIVIA.Attributes.Metadata;
using BRARIVIA.Localization;
using MVVM = DevExpress.Mvvm;

namespace BRARIVIA.Docking.ViewModels.Panels
{
    /// <summary>
    /// Provides a view model containing the logic handling closing panel operations.
    /// </summary>
    public class ClosingPanelsViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClosingPanelsViewModel"/>.
        /// </summary>
        /// <param name="panels"> A collection of unsaved panels. </param>
        public ClosingPanelsViewModel(IEnumerable<ClosingPanelInfo> panels)
        {
            // The dialog is fixed to its content size and cannot be resized; both stay settable
            // properties so a view can bind to them.
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            // The panels are copied into a new collection, so later changes to the caller's
            // sequence do not reach the dialog.
            ItemsSource = new ObservableCollection<ClosingPanelInfo>(panels);
        }

        /// <summary>
        /// Gets or sets a value that indicates how a dialog will be automatically
        /// sized to fit the size of its content.
        /// </summary>
        public SizeToContent SizeToContent
        {
            get { return GetProperty(() => SizeToContent); }
            set { SetProperty(() => SizeToContent, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a dialog is resizable.
        /// </summary>
        public ResizeMode ResizeMode
        {
            get { return GetProperty(() => ResizeMode); }
            set { SetProperty(() => ResizeMode, value); }
        }

        /// <summary>
        /// Gets or sets whether to show a dialog's title bar.
        /// </summary>
        public bool AllowTitle
        {
            get { return GetProperty(() => AllowTitle); }
            set { SetProperty(() => AllowTitle, value); }
        }

        /// <summary>
        /// Gets or sets the title of the dialog.
        /// </summary>
        public string Title
        {
            get { return GetProperty(() => Title); }
            set { SetProperty(() => Title, value); }
        }

        /// <summary>
        /// Gets or sets the message text to be displayed in the dialog.
        /// </summary>
        public string Message
        {
            get { return GetProperty(() => Message); }
            set { SetProperty(() => Message, value); }
        }

        /// <summary>
        /// Gets or sets a collection of buttons in the dialog.
        /// </summary>
        public IEnumerable<UICommand> Commands
        {
            get { return GetProperty(() => Commands); }
            set { SetProperty(() => Commands, value); }
        }

        /// <summary>
        /// Gets or sets whether or not the button text has a sentence.
        /// </summary>
        public bool HasButtonText
        {
            get { return GetProperty(() => HasButtonText); }
            set { SetProperty(() => HasButtonText, value); }
        }

        /// <summary>
        /// Gets or sets the button text to be displayed in the dialog.
        /// </summary>
        public string ButtonText
        {
            get { return GetProperty(() => ButtonText); }
            // HasButtonText is kept in step only when ButtonText changes through this setter; a
            // null or whitespace value clears it.
            set { SetProperty(() => ButtonText, value, () => HasButtonText = !value.IsNullOrWhiteSpace()); }
        }

        /// <summary>
        /// Gets a collection of unsaved panels.
        /// </summary>
        public ObservableCollection<ClosingPanelInfo> ItemsSource
        {
            get { return GetProperty(() => ItemsSource); }
            set { SetProperty(() => ItemsSource, value); }
        }

        public ICommand CopyCommand
        {
            // Each read returns a new command instance, so bindings that compare command identity
            // see a different object every time.
            get { return new DelegateCommand(Copy); }
        }

        private void Copy()
        {
            // Buttons without commands copy as an empty list; a null caption passes through as a
            // null entry.
            this.Copy(Title, Message, Commands?.Select(c => c.Caption?.ToString()) ?? new string[0]);
        }
    }
}
