using BRARIVIA.Docking.ViewModels.Layouts;

namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение для начала загрузки макета
    /// </summary>
    public class StartLoadLayoutMessage
    {
        /// <summary>
        /// This holds the layout about to be loaded. It pairs with the same layout sent in the
        /// end-load message.
        /// </summary>
        private readonly LayoutViewModel currentLayout;

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="currentLayout">Загружаемый макет</param>
        public StartLoadLayoutMessage(LayoutViewModel currentLayout)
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
