using System;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;

namespace ChartPanels {
    internal sealed class PanelUserControl :
        System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {

        private bool contentLoaded;

        public PanelUserControl() {
            InitializeComponent();
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent() {
            if ((this.contentLoaded == true)) {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(EmbeddedStringLoader.Lookup(1805273801), System.UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this.contentLoaded = true;
        }
    }
}
