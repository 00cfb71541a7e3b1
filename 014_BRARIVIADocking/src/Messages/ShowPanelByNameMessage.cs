using BRARIVIA.Docking.ViewModels.Panels;
using System;

namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение для открытия окна по имени
    /// </summary>
    public class ShowPanelByNameMessage
    {
        /// <summary>
        /// The callback lets the receiver report the id of the panel it opened back to the sender.
        /// </summary>
        private readonly Action<string> setPanelId;
        private readonly string viewModelName;
        private readonly object parameter;

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="viewModelName">Наименование отображения</param>
        /// <param name="parameter">Параметр</param>
        /// <param name="targetName">Наименование цели</param>
        /// <param name="setPanelId">Задание идентификационного номера</param>
        public ShowPanelByNameMessage(string viewModelName, object parameter, string targetName, Action<string> setPanelId)
        {
            // The callback is required because SetPanelId invokes it without a null check. The
            // view model name, parameter and target are not validated.
            if(setPanelId == null)
            {
                throw new ArgumentNullException("setPanelId");
            }

            this.setPanelId = setPanelId;
            this.viewModelName = viewModelName;
            this.parameter = parameter;
            this.TargetName = targetName;
        }

        /// <summary>
        /// Наименование отображения
        /// </summary>
        public string ViewModelName
        {
            get { return this.viewModelName; }
        }

        /// <summary>
        /// Параметр
        /// </summary>
        public object Parameter
        {
            get { return this.parameter; }
        }

        /// <summary>
        /// Наименование цели
        /// </summary>
        public string TargetName
        {
            // The target name stays settable after construction, so handlers can redirect where
            // the panel is shown.
            get;
            set;
        }

        /// <summary>
        /// Параметр панели
        /// </summary>
        public PanelParameter PanelParameter
        {
            // This is never set by the constructor and stays null unless a sender or handler
            // assigns it.
            get;
            set;
        }

        /// <summary>
        /// Задать идентификационный номер
        /// </summary>
        /// <param name="panelId">Идентификационный номер</param>
        public void SetPanelId(string panelId)
        {
            // This calls back into the sender. Whatever the sender's delegate throws reaches the
            // caller here.
            setPanelId(panelId);
        }
    }
}
