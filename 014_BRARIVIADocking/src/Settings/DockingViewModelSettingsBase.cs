using System.Collections.Generic;


namespace BRARIVIA.Docking.Settings
{
    /// <summary>
    /// Базовый класс параметров модели <see cref="BRARIVIA.Docking.ViewModels.DockingViewModel"/>
    /// </summary>
    public abstract class DockingViewModelSettingsBase
    {
        private string _activeWorkspaceName;
        private string _selectedCultureName;
        private Dictionary<string, string> _defaultTemplates;



        #region Constructor



        /// <summary>
        /// Создать стандартные настройни <see cref="BRARIVIA.Docking.ViewModels.DockingViewModel"/>
        /// </summary>
        protected DockingViewModelSettingsBase()
        {
            // Starts empty rather than null, so readers can enumerate it without a null check. A
            // setter can still replace it with null.
            this.DefaultTemplates = new Dictionary<string, string>();
        }

        #endregion



        #region Public properties



        /// <summary>
        /// Имя активного окна
        /// </summary>
        public string ActiveWorkspaceName
        {
            get => this._activeWorkspaceName; set => this._activeWorkspaceName = value;
        }



        /// <summary>
        /// Имя выбранного языка
        /// </summary>
        public string SelectedCultureName
        {
            get => this._selectedCultureName; set => this._selectedCultureName = value;
        }



        /// <summary>
        /// Шаблоны окон которые нужно отрисовать при отсуствии
        /// </summary>
        public Dictionary<string, string> DefaultTemplates
        {
            // Both keys and values are strings. Keys are unique, so a later entry with the same
            // key replaces the earlier one.
            get => this._defaultTemplates; set => this._defaultTemplates = value;
        }

        #endregion
    }
}
