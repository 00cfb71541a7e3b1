using System.Windows;

namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение для закрытия диалога
    /// </summary>
    public class CloseDialogMessage
    {
        /// <summary>
        /// The window to close is fixed at construction. Null is not rejected, so receivers should
        /// handle a missing window.
        /// </summary>
        private readonly Window window;

        /// <summary>
        /// Иницализация
        /// </summary>
        /// <param name="window">Окно отображения в сообщении</param>
        public CloseDialogMessage(Window window)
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
