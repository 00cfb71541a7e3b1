using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Platform;
using Utils.Common.Settings;

namespace BRARIVIA.Docking.Extensions
{
    /// <summary>
    /// Методы расширения кроме типов представлений
    /// </summary>
    public static class ViewExtension
    {
        /// <summary>
        /// Создать шаблоны данных 
        /// </summary>
        /// <param name="viewType">Тип представления</param>
        /// <returns>Шаблон данных</returns>
        public static DataTemplate ToDataTemplate(this Type viewType)
        {
            // FrameworkElementFactory builds the view with its parameterless constructor when the
            // template is applied, so viewType needs one.
            if (viewType == null) throw new ArgumentNullException(nameof(viewType));

            return new DataTemplate { VisualTree = new FrameworkElementFactory(viewType) };
        }

        /// <summary>
        /// Получить результат MessageBox по команде 
        /// </summary>
        /// <param name="command">Возвращаемая команда</param>
        /// <param name="defaultResult">Результат по умолчанию</param>
        /// <returns>Соответствующий результат MessageBox</returns>
        public static MessageBoxResult GetMessageBoxResult(this UICommand command, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            // This only matches when the command Id is a boxed MessageBoxResult; any other Id type
            // gives defaultResult.
            return (command?.Id as MessageBoxResult?) ?? defaultResult;
        }

        /// <summary>
        /// Создать SVG изображения для панелей
        /// </summary>
        /// <param name="uri">Путь изображения</param>
        /// <returns>Экземпляр изображения</returns>
        public static ImageSource CreateSvgImageSource(this Uri uri)
        {
            var source = new SvgImageSourceExtension();
            source.Uri = uri;
            // ProvideValue is called with a null service provider, so this depends on the
            // extension resolving the Uri without XAML context.
            return source.ProvideValue(null) as ImageSource;
        }

        /// <summary>
        /// Конвертировать изображения MessageBoxImage в SVG ImageSource
        /// </summary>
        /// <param name="image">Изображения MessageBoxImage</param>
        /// <returns>SVG изображения</returns>
        public static ImageSource ToSvgImageSource(this MessageBoxImage image)
        {
            // The path is relative, so the Uri is created with UriKind.Relative and file names
            // are appended to its original string.
            var uri = new Uri("Style/Svg/Dialog/", UriKind.Relative);
            switch (image)
            {
                // Hand, Exclamation and Asterisk share values with Error, Warning and Information,
                // so those members reach the same cases.
                case MessageBoxImage.None:
                    return null;
                case MessageBoxImage.Hand: uri = new Uri(uri.OriginalString + "Message_Error.svg", UriKind.Relative);
                    break;
                case MessageBoxImage.Question: uri = new Uri(uri.OriginalString + "Message_Question.svg", UriKind.Relative);
                    break;
                case MessageBoxImage.Exclamation: uri = new Uri(uri.OriginalString + "Message_Warning.svg", UriKind.Relative);
                    break;
                case MessageBoxImage.Asterisk: uri = new Uri(uri.OriginalString + "Message_Info.svg", UriKind.Relative);
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(image), image, null);
            }

            return uri.CreateSvgImageSource();
        }

        /// <summary>
        /// Копировать в буфер обмена 
        /// </summary>
        /// <param name="viewModel">Экземпляр предствления</param>
        /// <param name="caption">Заголовок</param>
        /// <param name="message">Сообщение</param>
        /// <param name="commands">Команды</param>
        public static void Copy(this object viewModel, string caption, string message, IEnumerable<string> commands)
        {
            // The layout is dash line, caption, dash line, message, dash line, commands one per
            // line, dash line; a null commands argument throws in string.Join.
            Clipboard.SetText(new StringBuilder().AppendLine(string.Empty.PadRight(30, '-'))
                                                 .AppendLine(caption)
                                                 .AppendLine(string.Empty.PadRight(30, '-'))
                                                 .AppendLine(message)
                                                 .AppendLine(string.Empty.PadRight(30, '-'))
                                                 .AppendLine(string.Join(Environment.NewLine, commands))
                                                 .AppendLine(string.Empty.PadRight(30, '-'))
                                                 .ToString());
        }

        /// <summary>
        /// Преобразовать цвет Windows Forms в цвет WPF
        /// </summary>
        /// <param name="color">Цвет</param>
        /// <returns>Результат конвертации</returns>
        public static Color ToWPFColor(this System.Drawing.Color color) => Color.FromArgb(color.A, color.R, color.G, color.B); 
        /// <summary>
        /// Преобразовать цвет WPF в цвет Windows Forms
        /// </summary>
        /// <param name="color">Цвет</param>
        /// <returns>Результат конвертации</returns>
        public static System.Drawing.Color ToFormsColor(this Color color) => System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);

        /// <summary>
        /// Получить подгруппу для шаблонов
        /// </summary>
        /// <param name="settings">Настройки</param>
        /// <param name="panelFolder">Папка</param>
        /// <param name="extension">Расширение</param>
        /// <returns>Набор настроек</returns>
        public static SettingsGroup GetTemplatesSubGroup(this SettingsGroup settings, string panelFolder, string extension)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            // The inner group name joins "Layouts" directly with the extension, so ".xml" gives
            // "Layouts.xml".
            return settings.GetSubGroup(panelFolder).GetSubGroup($"Layouts{extension}", extension);
        }

        /// <summary>
        /// Является ли окно модальным
        /// </summary>
        /// <param name="window">Окно</param>
        /// <returns>True - модально</returns>
        public static bool IsModal(this Window window)
        {
            // This reads a private WPF field by reflection; if the field is not found, every
            // window counts as non-modal.
            var fieldInfo = typeof(Window).GetField("_showingAsDialog",BindingFlags.NonPublic | BindingFlags.Instance);
            return fieldInfo != null && (bool) fieldInfo.GetValue(window);
        }

        /// <summary>
        /// Получить последнее модальное окно приложения
        /// </summary>
        /// <param name="app">Приложение</param>
        /// <returns>Последнее модальное окно</returns>
        public static Window GetModelWindow(this Application app) => app.Windows.OfType<Window>().LastOrDefault(IsModal);

        /// <summary>
        /// Получить сервис диалоговых окон
        /// </summary>
        /// <param name="viewModel">Экземпляр ViewModel</param>
        /// <param name="serviceName">Имя сервиса</param>
        /// <returns>Экземпляр доступа к сервису</returns>
        public static IDialogService GetDialogService(this object viewModel, string serviceName = null)
        {
            // Returns null instead of throwing when the object has no service container, so
            // callers must check before showing a dialog.
            if(!(viewModel is ISupportServices services)) return null;
            return services.ServiceContainer.GetService<IDialogService>(serviceName);
        }

        /// <summary>
        /// Восстановить таймер
        /// </summary>
        /// <param name="timer">Таймер</param>
        /// <param name="newInterval">Новый интервал</param>

        public static void Restart(this DispatcherTimer timer, TimeSpan? newInterval = default(TimeSpan?))
        {
            if(timer == null) return;
            // A null interval keeps the current one; Start on a running timer restarts the
            // countdown.
            timer.Interval = newInterval ?? timer.Interval;
            timer.Start();
        }

        /// <summary>
        /// Получить владельца окна
        /// </summary>
        /// <param name="window">Окно</param>
        /// <returns>Последнее видимое окно, которым владеет окно, или само окно</returns>
        public static Window GetOwnerWindow(this Window window) => window?.OwnedWindows.OfType<Window>().LastOrDefault(c => c.IsVisible) ?? window;

        /// <summary>
        /// Установить  владельца у окна 
        /// </summary>
        /// <param name="window">Окно</param>
        /// <param name="owner">Владелец</param>
        /// <returns>Удачно ли установлен Владелец</returns>
        public static bool SetWindowOwner(this Window window, Window owner)
        {
            if(window == null) throw new ArgumentNullException(nameof(window));
            if (owner == null) return false;
            window.Owner = owner;
            // Topmost is copied so the dialog does not end up behind a topmost owner.
            window.Topmost = owner.Topmost;

            return true;
        }

        /// <summary>
        /// Найти родительское окно, которое является источником родительского визуального отображения
        /// </summary>
        /// <param name="parentObject">Родительский объект, отображения окна</param>
        /// <returns>Окно</returns>
        public static Window FindOwnerWindow(this DependencyObject parentObject)
        {
            if (parentObject == null) throw new ArgumentNullException(nameof(parentObject));

            // A floating dock pane lives in its own window, so that window is checked before
            // Window.GetWindow, which would find a different window.
            var layoutWindow = DevExpress.Xpf.Core.Native.LayoutHelper.FindParentObject<FloatingPaneWindow>(parentObject);
            if (layoutWindow != null) return layoutWindow.GetOwnerWindow();

            var window = System.Windows.Window.GetWindow(parentObject);
            return window?.GetOwnerWindow();
        }

        /// <summary>
        /// Установить  владельца у окна 
        /// </summary>
        /// <param name="dialog">Окно</param>
        /// <param name="parentObject">Родительский объект, отображения окна</param>
        /// <returns>Удачно ли установлен Владелец</returns>
        public static bool FindAndSetWindowOwner(this Window dialog, DependencyObject parentObject)
        {
            var ownerWindow = parentObject.FindOwnerWindow();
            // If no owner is found, the dialog is left unchanged and false is returned.
            return ownerWindow != null && dialog.SetWindowOwner(ownerWindow);
        }
    }
}
