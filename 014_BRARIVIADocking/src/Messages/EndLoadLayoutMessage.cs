using BRARIVIA.Docking.ViewModels.Layouts;

namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение для окончания загрузки макета
    /// </summary>
    public class EndLoadLayoutMessage
    {
        /// <summary>
        /// This holds the layout whose loading finished. It pairs with the same layout sent in the
        /// start-load message.
        /// </summary>
        private readonly LayoutViewModel currentLayout;

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="currentLayout">Загружаемый макет</param>
        public EndLoadLayoutMessage(LayoutViewModel currentLayout)
        {
            this.currentLayout = currentLayout;
        }

        /// <summary>
        /// Загружаемый макет
        /// </summary>
        public LayoutViewModel CurrentLayout
        {
            get { return this.currentLayout; }
        }
    }
}
