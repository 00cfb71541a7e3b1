/*
 * A page whose content comes entirely from its markup: the constructor loads it once through
 * InitializeComponent, and Connect stores the root grid in MainGrid.
 */
namespace ChartPanels {

internal sealed class SignalsPage : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
    
    internal global::System.Windows.Controls.Grid MainGrid;
    
    private bool contentLoaded;
    
    public SignalsPage() {
        this.InitializeComponent();
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
    public void InitializeComponent() {
        if (this.contentLoaded) {
            return;
        }
        this.contentLoaded = true;
        global::System.Uri xaml = new global::System.Uri(EmbeddedStringLoader.Lookup(1805282858), global::System.UriKind.Relative);
        global::System.Windows.Application.LoadComponent(this, xaml);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
        // Connection id 1 is the grid; any other id only sets the content-loaded flag.
        if (connectionId == 1) {
            this.MainGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        this.contentLoaded = true;
    }
}
}
