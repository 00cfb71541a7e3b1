/*
 * Code-behind for a text input view; once loaded it selects all text in the editor, so typing
 * replaces any preset value at once.
 */
using System.Runtime.InteropServices;
using System.Windows;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;

namespace BRARIVIA.Docking.Views
{
    [Guid("D49A2A32-1293-400F-8B72-4E21E1E62CDA")]
    public partial class InputTextView
    {

        public InputTextView()
        {
            InitializeComponent();
        }

        private void InputTextView_OnLoaded(object sender, RoutedEventArgs e)
        {
            EditText.SelectAll();
        }
    }
}
