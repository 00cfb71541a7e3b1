using BRARIVIA.Docking.ViewModels.Layouts;

namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение для удаления макета
    /// </summary>
    public class DeleteLayoutMessage
    {
        /// <summary>
        /// The layout to delete is fixed at construction. Null is accepted, so receivers must
        /// handle a missing layout.
        /// </summary>
        private readonly LayoutViewModel layout;

        /// <summary>
        /// Иницаилизация
        /// </summary>
        /// <param name="layout">Удаляемый макет</param>
        public DeleteLayoutMessage(LayoutViewModel layout)
        {
            this.layout = layout;
        }

        /// <summary>
        /// Макет
        /// </summary>
        public LayoutViewModel Layout
        {
            get { return this.layout; }
        }
    }
}
