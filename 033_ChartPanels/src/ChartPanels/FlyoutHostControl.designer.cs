using System;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Input;
using System.Windows.Controls;
using DevExpress.Xpf.Editors.Flyout.Native;

namespace ChartPanels {
    sealed public class FlyoutHostControl :
        System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        internal DevExpress.Xpf.Editors.Flyout.FlyoutControl Flyout;

        private bool contentLoaded;

        public FlyoutHostControl() {
            InitializeComponent();
        }

        private void OnImageMouseEnter(object sender, MouseEventArgs e)
        {
            var element = (FrameworkElement)sender;
            Flyout.PlacementTarget = element;
            Flyout.Content = element.Tag;
            Flyout.UpdatePopupPlacement();
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) return;
            contentLoaded = true;
            Uri xamlLocation = new Uri(EmbeddedStringLoader.Lookup(1805282919), UriKind.Relative);
            Application.LoadComponent(this, xamlLocation);
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target) {
            if (connectionId == 1) {
                Flyout = ((DevExpress.Xpf.Editors.Flyout.FlyoutControl)(target));
            } else {
                contentLoaded = true;
            }
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IStyleConnector.Connect(int connectionId, object target) {
            if (connectionId == 2) {
                ((System.Windows.Controls.Image)(target))
                    .MouseEnter += new System.Windows.Input.MouseEventHandler(OnImageMouseEnter);
            }
        }
    }
}
