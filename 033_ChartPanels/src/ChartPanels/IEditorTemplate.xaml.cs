using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The edit dialog's view of an item editor (InstrumentExchangeEditor2): a settings grid over
    /// the editor's fields.
    /// </summary>
    internal sealed partial class IEditorTemplate : UserControl
    {
        public IEditorTemplate()
        {
            InitializeComponent();
        }
    }
}
