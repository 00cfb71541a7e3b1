using System;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels {
    [GuidAttribute("AFFBAF70-A4C7-47D9-AFF2-FB9544C75D98")]
    internal sealed class ComponentUserControl :
        System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {

        private bool contentLoaded;

        public ComponentUserControl() {
            InitializeComponent();
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) return;
            contentLoaded = true;
            Uri xamlLocation = new Uri(EmbeddedStringLoader.Lookup(1805281630), UriKind.Relative);
            Application.LoadComponent(this, xamlLocation);
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int id, object target) {
            contentLoaded = true;
        }
    }
}
