// Stand-in for the DevExpress.Mvvm service interfaces (DevExpress MVVM framework) that the parts' view models ask for,
// with the message-box and dialog helpers that translate between the WPF message-box enums and the service's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public enum MessageButton
    {
        OK,
        OKCancel,
        YesNoCancel,
        YesNo,
    }

    public enum MessageIcon
    {
        None,
        Error,
        Hand,
        Stop,
        Question,
        Exclamation,
        Warning,
        Information,
        Asterisk,
    }

    public enum MessageResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
    }

    public enum DialogButtonAlignment
    {
        Right,
        Center,
        Left,
        Stretch,
    }

    public class UICommand : BindableBase
    {
        private bool allowCloseWindow = true;
        private System.Windows.Controls.Dock placement = System.Windows.Controls.Dock.Right;
        private DialogButtonAlignment alignment = DialogButtonAlignment.Right;

        private object id;
        private object caption;
        private ICommand command;
        private bool isDefault;
        private bool isCancel;
        private object tag;

        public UICommand()
        {
        }

        public UICommand(object id, object caption, ICommand command)
            : this(id, caption, command, false, false)
        {
        }

        public UICommand(object id, object caption, ICommand command, bool isDefault = false, bool isCancel = false, object tag = null)
        {
            this.id = id;
            this.caption = caption;
            this.command = command;
            this.isDefault = isDefault;
            this.isCancel = isCancel;
            this.tag = tag;
        }

        public UICommand(object id, object caption, ICommand command, bool isDefault, bool isCancel, object tag, bool allowCloseWindow, System.Windows.Controls.Dock placement)
            : this(id, caption, command, isDefault, isCancel, tag, allowCloseWindow, placement, DialogButtonAlignment.Right)
        {
        }

        public UICommand(object id, object caption, ICommand command, bool isDefault, bool isCancel, object tag, bool allowCloseWindow, System.Windows.Controls.Dock placement, DialogButtonAlignment alignment)
            : this(id, caption, command, isDefault, isCancel, tag)
        {
            this.allowCloseWindow = allowCloseWindow;
            this.placement = placement;
            this.alignment = alignment;
        }

        public bool AllowCloseWindow { get => allowCloseWindow; set => SetProperty(ref allowCloseWindow, value); }

        public System.Windows.Controls.Dock Placement { get => placement; set => SetProperty(ref placement, value); }

        public DialogButtonAlignment Alignment { get => alignment; set => SetProperty(ref alignment, value); }

        public object Id { get => id; set => SetProperty(ref id, value); }

        public object Caption { get => caption; set => SetProperty(ref caption, value); }

        public ICommand Command { get => command; set => SetProperty(ref command, value); }

        public bool IsDefault { get => isDefault; set => SetProperty(ref isDefault, value); }

        public bool IsCancel { get => isCancel; set => SetProperty(ref isCancel, value); }

        public object Tag { get => tag; set => SetProperty(ref tag, value); }


        public static List<UICommand> GenerateFromMessageBoxButton(MessageBoxButton button, IMessageBoxButtonLocalizer localizer, MessageBoxResult? defaultButton = null, MessageBoxResult? cancelButton = null)
        {
            MessageBoxResult[] results = button switch
            {
                MessageBoxButton.OK => new[] { MessageBoxResult.OK },
                MessageBoxButton.OKCancel => new[] { MessageBoxResult.OK, MessageBoxResult.Cancel },
                MessageBoxButton.YesNo => new[] { MessageBoxResult.Yes, MessageBoxResult.No },
                _ => new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel },
            };
            MessageBoxResult def = defaultButton ?? results[0];
            MessageBoxResult cancel = cancelButton ?? (results.Contains(MessageBoxResult.Cancel) ? MessageBoxResult.Cancel : results.Last());
            return results.Select(r => new UICommand(r, localizer?.Localize(r) ?? r.ToString(), null, r == def, r == cancel, r)).ToList();
        }
    }


    public interface IMessageBoxButtonLocalizer
    {
        string Localize(MessageBoxResult button);
    }

    public interface IDialogService
    {
        UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, string documentType, object viewModel, object parameter, object parentViewModel);
    }

    public static class DialogServiceExtensions
    {
        public static UICommand ShowDialog(this IDialogService service, IEnumerable<UICommand> dialogCommands, string title, string documentType, object viewModel, object parentViewModel)
        {
            return service.ShowDialog(dialogCommands, title, documentType, viewModel, null, parentViewModel);
        }

        public static UICommand ShowDialog(this IDialogService service, IEnumerable<UICommand> dialogCommands, string title, object viewModel)
        {
            return service.ShowDialog(dialogCommands, title, null, viewModel, null, null);
        }

        public static UICommand ShowDialog(this IDialogService service, IEnumerable<UICommand> dialogCommands, string title, string documentType, object viewModel)
        {
            return service.ShowDialog(dialogCommands, title, documentType, viewModel, null, null);
        }




        public static MessageBoxResult ShowDialog(this IDialogService service, MessageBoxButton dialogButtons, string title, string documentType, object viewModel, object parameter, object parentViewModel)
        {
            UICommand result = service.ShowDialog(UICommand.GenerateFromMessageBoxButton(dialogButtons, null), title, documentType, viewModel, parameter, parentViewModel);
            return result?.Id is MessageBoxResult r ? r : MessageBoxResult.None;
        }

        public static MessageBoxResult ShowDialog(this IDialogService service, MessageBoxButton dialogButtons, string title, string documentType, object viewModel)
        {
            return ShowDialog(service, dialogButtons, title, documentType, viewModel, null, null);
        }
    }

    public interface IMessageBoxService
    {
        MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult);
    }

    public static class MessageBoxServiceExtensions
    {
        public static MessageBoxResult Show(this IMessageBoxService service, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            MessageResult result = service.Show(messageBoxText, caption, ToMessageButton(button), ToMessageIcon(icon), MessageResult.None);
            return ToMessageBoxResult(result);
        }

        public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button, MessageIcon icon)
        {
            return service.Show(messageBoxText, caption, button, icon, MessageResult.None);
        }

        internal static MessageButton ToMessageButton(MessageBoxButton button) => button switch
        {
            MessageBoxButton.OKCancel => MessageButton.OKCancel,
            MessageBoxButton.YesNo => MessageButton.YesNo,
            MessageBoxButton.YesNoCancel => MessageButton.YesNoCancel,
            _ => MessageButton.OK,
        };

        internal static MessageIcon ToMessageIcon(MessageBoxImage icon) => icon switch
        {
            MessageBoxImage.Error => MessageIcon.Error,
            MessageBoxImage.Question => MessageIcon.Question,
            MessageBoxImage.Warning => MessageIcon.Warning,
            MessageBoxImage.Information => MessageIcon.Information,
            _ => MessageIcon.None,
        };

        internal static MessageResult ToMessageResult(MessageBoxResult result) => result switch
        {
            MessageBoxResult.OK => MessageResult.OK,
            MessageBoxResult.Cancel => MessageResult.Cancel,
            MessageBoxResult.Yes => MessageResult.Yes,
            MessageBoxResult.No => MessageResult.No,
            _ => MessageResult.None,
        };

        internal static MessageBoxResult ToMessageBoxResult(MessageResult result) => result switch
        {
            MessageResult.OK => MessageBoxResult.OK,
            MessageResult.Cancel => MessageBoxResult.Cancel,
            MessageResult.Yes => MessageBoxResult.Yes,
            MessageResult.No => MessageBoxResult.No,
            _ => MessageBoxResult.None,
        };
    }

    /// <summary>
    /// This stub declares only Close and Hide; the DevExpress ICurrentWindowService also has Show,
    /// Activate and SetWindowState.
    /// </summary>
    public interface ICurrentWindowService
    {
        void Close();
        void Hide();
    }

    public interface ICurrentDialogService
    {
        IEnumerable<UICommand> UICommands { get; }

        void Close(UICommand dialogResult = null);
        void Close(MessageResult dialogResult);
    }

    public interface IDispatcherService
    {
        Task BeginInvoke(Action action);
        void Invoke(Action action);
    }

    public interface IDocument
    {
        object Id { get; set; }
        object Title { get; set; }
        object Content { get; }
        bool DestroyOnClose { get; set; }
        void Show();
        void Hide();
        void Close(bool force = true);
    }

    /// <summary>
    /// The DevExpress interface also raises an ActiveDocumentChanged event, which this stub leaves
    /// out.
    /// </summary>
    public interface IDocumentManagerService
    {
        IDocument CreateDocument(string documentType, object viewModel, object parameter, object parentViewModel);
        IEnumerable<IDocument> Documents { get; }
        IDocument ActiveDocument { get; set; }
    }


    public static class DocumentManagerServiceExtensions
    {
        public static IDocument CreateDocument(this IDocumentManagerService service, string documentType, object parameter, object parentViewModel)
        {
            return service.CreateDocument(documentType, null, parameter, parentViewModel);
        }

        public static IDocument CreateDocument(this IDocumentManagerService service, string documentType, object viewModel)
        {
            return service.CreateDocument(documentType, viewModel, null, null);
        }

        public static IDocument FindDocumentByIdOrCreate(this IDocumentManagerService service, object id, Func<IDocumentManagerService, IDocument> createDocumentCallback)
        {
            IDocument document = service.Documents.FirstOrDefault(d => Equals(d.Id, id));
            if (document == null)
            {
                document = createDocumentCallback(service);
                document.Id = id;
            }
            return document;
        }
    }

    /// <summary>
    /// This covers only part of the DevExpress IFileInfo, whose real interface also has members
    /// such as Delete, CopyTo, MoveTo, AppendText and OpenWrite.
    /// </summary>
    public interface IFileInfo
    {
        string Name { get; }
        string DirectoryName { get; }
        bool Exists { get; }
        long Length { get; }
        StreamWriter CreateText();
        StreamReader OpenText();
        FileStream OpenRead();
        FileStream Open(FileMode mode, FileAccess access);
    }

    public class FileInfoWrapper : IFileInfo
    {
        public FileInfoWrapper(string fileName)
        {
            FileInfo = new FileInfo(fileName);
        }

        public FileInfo FileInfo { get; }

        public string Name => FileInfo.Name;

        public string DirectoryName => FileInfo.DirectoryName;

        public bool Exists => FileInfo.Exists;

        public long Length => FileInfo.Length;

        public StreamWriter CreateText() => FileInfo.CreateText();

        public StreamReader OpenText() => FileInfo.OpenText();

        public FileStream OpenRead() => FileInfo.OpenRead();

        public FileStream Open(FileMode mode, FileAccess access) => FileInfo.Open(mode, access);
    }

    public interface IFileDialogServiceBase
    {
        string Filter { get; set; }
        int FilterIndex { get; set; }
        string Title { get; set; }
        string DefaultExt { get; set; }
        string DefaultFileName { get; set; }
        string InitialDirectory { get; set; }
    }

    public interface IOpenFileDialogService : IFileDialogServiceBase
    {
        bool Multiselect { get; set; }
        IFileInfo File { get; }
        IEnumerable<IFileInfo> Files { get; }
        bool ShowDialog(Action<System.ComponentModel.CancelEventArgs> fileOK = null, string directoryName = null);
    }

    public interface ISaveFileDialogService : IFileDialogServiceBase
    {
        IFileInfo File { get; }
        bool ShowDialog(Action<System.ComponentModel.CancelEventArgs> fileOK = null, string directoryName = null, string fileName = null);
    }

    public static class FileDialogServiceExtensions
    {
        public static string GetFullFileName(this IOpenFileDialogService service)
        {
            return GetFullFileName(service.File);
        }

        public static string GetFullFileName(this ISaveFileDialogService service)
        {
            return GetFullFileName(service.File);
        }

        private static string GetFullFileName(IFileInfo file)
        {
            return file == null ? string.Empty : Path.Combine(file.DirectoryName ?? string.Empty, file.Name);
        }
    }

    /// <summary>
    /// Only the progress value and state are here; the DevExpress ITaskbarButtonService also
    /// carries the overlay icon, the description and the thumbnail buttons.
    /// </summary>
    public interface ITaskbarButtonService
    {
        double ProgressValue { get; set; }
        System.Windows.Shell.TaskbarItemProgressState ProgressState { get; set; }
    }

    public interface ILayoutSerializationService
    {
        string Serialize();
        void Deserialize(string state);
    }

    /// <summary>
    /// The DevExpress ISplashScreenService also has IsSplashScreenActive and SetSplashScreenState,
    /// which this stub leaves out.
    /// </summary>
    public interface ISplashScreenService
    {
        void ShowSplashScreen(string documentType = null);
        void HideSplashScreen();
        void SetSplashScreenProgress(double progress, double maxProgress);
    }

    public interface INotification
    {
        Task<NotificationResult> ShowAsync();
        void Hide();
    }

    public enum NotificationResult
    {
        Activated,
        TimedOut,
        UserCanceled,
        ApplicationHidden,
        Dropped,
    }

    /// <summary>
    /// Only custom notifications are offered here; the DevExpress service also creates predefined
    /// ones through CreatePredefinedNotification.
    /// </summary>
    public interface INotificationService
    {
        INotification CreateCustomNotification(object viewModel);
    }
}
