using System;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace ChartPanels {
    [GuidAttribute("B68CCC54-F00B-4FF1-B9C9-DAAD63B95D34")]
    internal sealed class DialogHostWindow : DevExpress.Xpf.Core.DXWindow, System.Windows.Markup.IComponentConnector {
        internal DialogHostWindow Owner;
        
        internal DevExpress.Xpf.Core.DialogService PrimaryDialog;
        
        internal DevExpress.Xpf.Core.DialogService SecondaryDialog;
        
        internal DevExpress.Xpf.Core.DialogService TertiaryDialog;

        internal DevExpress.Xpf.Core.DialogService QuaternaryDialog;

        private bool contentLoaded;

        public DialogHostWindow() {
            InitializeComponent();
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) return;
            contentLoaded = true;
            Uri xamlLocation = new Uri(EmbeddedStringLoader.Lookup(1805281472), UriKind.Relative);
            Application.LoadComponent(this, xamlLocation);
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int id, object target) {
            switch (id) {
                case 1:
                    Owner = (DialogHostWindow)(target);
                    break;
                case 2:
                    PrimaryDialog = ((DevExpress.Xpf.Core.DialogService)(target));
                    break;
                case 3:
                    SecondaryDialog = ((DevExpress.Xpf.Core.DialogService)(target));
                    break;
                case 4:
                    TertiaryDialog = ((DevExpress.Xpf.Core.DialogService)(target));
                    break;
                case 5:
                    QuaternaryDialog = ((DevExpress.Xpf.Core.DialogService)(target));
                    break;
                default:
                    contentLoaded = true;
                    break;
            }
        }
    }
}
