namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение о том, что окно верхнего уровня
    /// </summary>
    public class TopmostMessage
    {
        /// <summary>
        /// The flag is fixed at construction. True asks the window to stay on top, and false
        /// releases it.
        /// </summary>
        private readonly bool topmost;

        /// <summary>
        /// Иницаилизация
        /// </summary>
        /// <param name="topmost">Верхний уровень</param>
        public TopmostMessage(bool topmost)
        {
            this.topmost = topmost;
        }

        /// <summary>
        /// Свойство верхнего порядка
        /// </summary>
        public bool Topmost
        {
            get { return this.topmost; }
        }
    }
}
