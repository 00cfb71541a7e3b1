using BRARIVIA.Docking.ViewModels.Panels;
using System;

namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение для отображения панели по указанному типу
    /// </summary>
    public class ShowPanelByTypeMessage
    {
        /// <summary>
        /// The callback returns the id of the opened panel to whoever sent the message.
        /// </summary>
        private readonly Action<string> setPanelId;
        private readonly Type viewModelType;
        private readonly object parameter;

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="viewModelType">Тип модели отображения</param>
        /// <param name="parameter">Параметр</param>
        /// <param name="targetName">Наименование цели</param>
        /// <param name="setPanelId">Задание идентификационного номера</param>
        public ShowPanelByTypeMessage(Type viewModelType, object parameter, string targetName, Action<string> setPanelId)
        {
            // Both the type and the callback are required. The parameter and target name may be
            // null.
            if(viewModelType == null)
            {
                throw new ArgumentNullException("viewModelType");
            }

            if(setPanelId == null)
            {
                throw new ArgumentNullException("setPanelId");
            }

            this.setPanelId = setPanelId;
            this.viewModelType = viewModelType;
            this.parameter = parameter;
            this.TargetName = targetName;
        }

        /// <summary>
        /// Тип модели отображения
        /// </summary>
        public Type ViewModelType
        {
            get { return this.viewModelType; }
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
            // The target name stays settable after construction, so handlers can change where the
            // panel is placed.
            get;
            set;
        }

        /// <summary>
        /// Параметр панели
        /// </summary>
        public PanelParameter PanelParameter
        {
            // This is not set by the constructor and stays null until someone assigns it.
            get;
            set;
        }

        /// <summary>
        /// Задать идентификационный номер
        /// </summary>
        /// <param name="panelId">Идентификационный номер</param>
        public void SetPanelId(string panelId)
        {
            // This invokes the sender's callback synchronously on the caller's thread.
            this.setPanelId(panelId);
        }
    }
}
