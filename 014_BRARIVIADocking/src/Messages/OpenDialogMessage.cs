using System.Windows;

namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение для открытия диалога
    /// </summary>
    public class OpenDialogMessage
    {
        /// <summary>
        /// The window to open is fixed at construction. Null is not rejected, so receivers should
        /// handle a missing window.
        /// </summary>
        private readonly Window window;

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="window">Окно отоборажения в сообщении</param>
        public OpenDialogMessage(Window window)
        {
            this.window = window;
        }

        /// <summary>
        /// Окно
        /// </summary>
        public Window Window
        {
            get { return this.window; }
        }
    }
}
