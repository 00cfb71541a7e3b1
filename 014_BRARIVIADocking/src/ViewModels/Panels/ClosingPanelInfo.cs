/*
 * Holds the id, title, message and content describing a panel being closed.
 */
namespace BRARIVIA.Docking.ViewModels.Panels
{
    public class ClosingPanelInfo
    {
        #region Properties

        public string Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public object Content { get; set; }

        #endregion
    }
}
