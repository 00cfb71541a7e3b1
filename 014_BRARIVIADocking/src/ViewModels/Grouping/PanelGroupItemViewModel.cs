/*
 * View model for one panel group entry: a color and a name that raise change notifications for
 * bound views, plus a numeric Id.
 */
using DevExpress.Mvvm;
using BRARIVIA.Localization;
using System.Windows.Media;

namespace BRARIVIA.Docking.ViewModels.Grouping
{
    public class PanelGroupItemViewModel : ViewModelBase
    {
        private Color _color;

        private string _name;

        private int _id;

        public int Id
        {
            get => _id;
            // Assigning Id raises no notification, so bindings will not see a later change to it.
            set => _id = value;
        }

        public Color Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
    }
}
