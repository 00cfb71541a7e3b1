/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    [Guid("9BBB0417-8BEE-4FBF-9837-35275D703DDD")]
    internal sealed partial class TextEditorView : UserControl
    {
        public TextEditorView()
        {
            InitializeComponent();
        }
    }
}
