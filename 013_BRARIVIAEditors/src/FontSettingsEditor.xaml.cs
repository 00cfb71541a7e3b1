/*
 * Code-behind for a font settings user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace BRARIVIA.Editors
{
    public partial class FontSettingsEditor : UserControl
    {
        public FontSettingsEditor()
        {
            InitializeComponent();
        }
    }
}
