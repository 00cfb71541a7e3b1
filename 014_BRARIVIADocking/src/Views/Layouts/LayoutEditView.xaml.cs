/*
 * Code-behind for the layout editing view, whose constructor only loads the compiled XAML markup.
 */
using BRARIVIA.Localization;
using System.Windows;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace BRARIVIA.Docking.Views.Layouts
{
    /// <summary>
    ///     Логика взаимодействия для LayoutEditView.xaml
    /// </summary>
    public partial class LayoutEditView
    {
        public LayoutEditView()
        {
            InitializeComponent();
        }
    }
}
