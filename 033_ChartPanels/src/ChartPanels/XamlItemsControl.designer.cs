using System;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;

namespace ChartPanels {
    internal sealed class XamlItemsControl :
        System.Windows.Controls.ItemsControl, System.Windows.Markup.IComponentConnector {
        private bool contentLoaded;

        public XamlItemsControl() {
            InitializeComponent();
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) return;
            contentLoaded = true;
            Uri xamlLocation = new Uri(EmbeddedStringLoader.Lookup(1805275002), UriKind.Relative);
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
