/*
 * SpinEdit subclass whose code-behind only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace BRARIVIA.Editors
{
    public partial class SpinEditor : SpinEdit
    {
        public SpinEditor()
        {
            InitializeComponent();
        }
    }
}
