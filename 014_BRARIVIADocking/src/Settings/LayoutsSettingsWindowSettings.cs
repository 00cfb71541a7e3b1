namespace BRARIVIA.Docking.Settings
{
    /// <summary>
    /// Настройки окна диалога настроек раскладок
    /// </summary>
    public class LayoutsSettingsWindowSettings
    {
        /// <summary>
        /// Ключ настроек
        /// </summary>
        public const string Key = "LayoutsSettingsWindowSettings";



        /// <summary>
        /// Saved as a string rather than a WindowState value, so it has to be parsed when it is
        /// restored.
        /// </summary>
        private string _windowState;



        /// <summary>
        /// Состояние окна
        /// </summary>
        public string WindowState
        {
            get => this._windowState; set => this._windowState = value;
        }
    }
}
