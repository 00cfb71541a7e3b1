namespace BRARIVIA.Docking.Settings
{
    /// <summary>
    /// Saved state of one layout window: its identity, whether it is active or main, and which
    /// panel was active.
    /// </summary>
    public class LayoutSettings
    {
        private string _id;
        private string _name;
        private bool _isActive;
        private bool _isMain;
        private string _activePanelId;



        /// <summary>
        /// Идентификатор окна
        /// </summary>
        public string Id
        {
            get => _id; set => _id = value;
        }



        /// <summary>
        /// Имя окна
        /// </summary>
        public string Name
        {
            get => _name; set => _name = value;
        }



        /// <summary>
        /// Является ли окно активным
        /// </summary>
        public bool IsActive
        {
            get => _isActive; set => _isActive = value;
        }


        /// <summary>
        /// Является ли окно главным
        /// </summary>
        public bool IsMain
        {
            get => _isMain; set => _isMain = value;
        }


        /// <summary>
        /// Идентификатор активной закладки
        /// </summary>
        public string ActivePanelId
        {
            // Holds a panel id as a string. Nothing here checks that such a panel exists.
            get => _activePanelId; set => _activePanelId = value;
        }
    }
}
