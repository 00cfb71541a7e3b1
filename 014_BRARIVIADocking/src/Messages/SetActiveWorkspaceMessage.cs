using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Workspaces;
using System;

namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение для установки активного рабочего пространства
    /// </summary>
    public class SetActiveWorkspaceMessage
    {
        /// <summary>
        /// Exactly one of these two fields is set, depending on which constructor was used. The
        /// other one stays null.
        /// </summary>
        private readonly WorkspaceSettings workspace;
        private readonly WorkspaceViewModel viewModel;

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="workspace">Рабочее пространство</param>
        public SetActiveWorkspaceMessage(WorkspaceSettings workspace)
        {
            // A null settings object is rejected, so Workspace is never null when this constructor
            // is used.
            if(workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }

            this.workspace = workspace;
        }

        /// <summary>
        /// Иницаилизация
        /// </summary>
        /// <param name="workspace">Рабочее пространство</param>
        public SetActiveWorkspaceMessage(WorkspaceViewModel workspace)
        {
            // With this constructor Workspace stays null and only WorkspaceViewModel is set.
            if(workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }

            this.viewModel = workspace;
        }

        /// <summary>
        /// Рабочее пространство
        /// </summary>
        public WorkspaceSettings Workspace
        {
            get { return this.workspace; }
        }

        /// <summary>
        /// Изменить только модель
        /// </summary>
        public bool ChangeOnlyModel
        {
            // These flags are not set by either constructor. They default to false until the
            // sender sets them.
            get;
            set;
        }

        /// <summary>
        /// Является пространством по умолчанию
        /// </summary>
        public bool IsDefault
        {
            get;
            set;
        }

        /// <summary>
        /// Модель-представление рабочего пространства
        /// </summary>
        public WorkspaceViewModel WorkspaceViewModel
        {
            get { return this.viewModel; }
        }
    }
}
