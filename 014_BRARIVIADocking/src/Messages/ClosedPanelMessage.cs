using BRARIVIA.Docking.ViewModels.Panels;

namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Закрылась модель-представление
    /// </summary>
    public class ClosedPanelMessage
    {
        /// <summary>
        /// The closed panel is fixed at construction. Null is not rejected here.
        /// </summary>
        private readonly IPanelViewModel panel;

        /// <summary>
        /// Иницалицация
        /// </summary>
        /// <param name="panel">Закрытая модель-представление</param>
        public ClosedPanelMessage(IPanelViewModel panel)
        {
            this.panel = panel;
        }

        /// <summary>
        /// Модель-представление
        /// </summary>
        public IPanelViewModel Panel
        {
            get { return this.panel; }
        }
    }
}
