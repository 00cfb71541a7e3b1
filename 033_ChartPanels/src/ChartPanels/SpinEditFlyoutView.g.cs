#pragma warning disable 1591

namespace ChartPanels {
    using System;
    
    
    internal sealed partial class SpinEditFlyoutView : 
        System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        internal DevExpress.Xpf.Bars.PopupMenu TabPopupMenu;
        
        internal DevExpress.Xpf.Editors.Flyout.FlyoutControl MainFlyout;
        
        internal DevExpress.Xpf.Editors.Flyout.FlyoutControl CurrencyFlyout;
        
        internal System.Windows.Controls.ContentControl FlyoutContentHost;
        
        internal DevExpress.Xpf.Core.DXTabItem TabItem;
        
        private bool _contentLoaded;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated file")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Generated file")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(EmbeddedStringLoader.Lookup(1805285113), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated file")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Generated file")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 12:
            this.TabPopupMenu = ((DevExpress.Xpf.Bars.PopupMenu)(target));
            return;
            case 13:
            this.MainFlyout = ((DevExpress.Xpf.Editors.Flyout.FlyoutControl)(target));
            this.MainFlyout.Opened += new System.EventHandler(this.OnMainFlyoutOpened);
            return;
            case 14:
            this.CurrencyFlyout = ((DevExpress.Xpf.Editors.Flyout.FlyoutControl)(target));
            this.CurrencyFlyout.Opened += new System.EventHandler(this.OnCurrencyFlyoutOpened);
            return;
            case 15:
            this.FlyoutContentHost = ((System.Windows.Controls.ContentControl)(target));
            return;
            case 16:
            this.TabItem = ((DevExpress.Xpf.Core.DXTabItem)(target));
            return;
            case 17:
            ((System.Windows.Controls.ContentControl)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnElementMouseEnter);
            return;
            case 18:
            ((System.Windows.Controls.ContentControl)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnElementMouseEnter);
            return;
            }
            this._contentLoaded = true;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated file")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Generated file")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((System.Windows.Controls.Image)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnElementMouseEnter);
            break;
            case 2:
            ((DevExpress.Xpf.Editors.SpinEdit)(target)).GotFocus += new System.Windows.RoutedEventHandler(
                            (sender, args) =>
                            {
                                _isEditing = true;
                        
                                if (DataContext is ExpressOrderOptionsViewModel { IsPercentMode: true } p)
                                {
                                    p.ResetVolumes();
                                }
                            }
                            );
            ((DevExpress.Xpf.Editors.SpinEdit)(target)).LostFocus += new System.Windows.RoutedEventHandler(this.OnSpinEditLostFocus);
            ((DevExpress.Xpf.Editors.SpinEdit)(target)).EditValueChanged += new DevExpress.Xpf.Editors.EditValueChangedEventHandler(this.OnSpinEditValueChanged);
            ((DevExpress.Xpf.Editors.SpinEdit)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnSpinEditMouseEnter);
            ((DevExpress.Xpf.Editors.SpinEdit)(target)).MouseLeave += new System.Windows.Input.MouseEventHandler(
                            (sender, args) =>
                            {
                                CurrencyFlyout.IsOpen = false;
                            }
                            );
            break;
            case 3:
            ((System.Windows.Controls.TextBlock)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.OnFocusLabelMouseDown);
            break;
            case 4:
            ((System.Windows.Controls.DockPanel)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnElementMouseEnter);
            break;
            case 5:
            ((System.Windows.Controls.TextBlock)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnElementMouseEnter);
            break;
            case 6:
            ((DevExpress.Xpf.Editors.ComboBoxEdit)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnElementMouseEnter);
            ((DevExpress.Xpf.Editors.ComboBoxEdit)(target)).EditValueChanged += new DevExpress.Xpf.Editors.EditValueChangedEventHandler(this.OnComboEditValueChanged);
            break;
            case 7:
            ((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.ListBoxItem.SelectedEvent, new System.Windows.RoutedEventHandler(this.OnComboItemSelected)));
            break;
            case 8:
            ((System.Windows.Controls.TextBlock)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(
                                                    (sender, args) =>
                                                    {
                                                        if (((DevExpress.Xpf.Core.DXTabItem)((System.Windows.Controls.TextBlock)sender).Tag) is not
                                                            { IsSelected: true } item)
                                                        {
                                                            return;
                                                        }

                                                        TabPopupMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                                                        TabPopupMenu.ShowPopup(item);
                                                    }
                                                    );
            break;
            case 9:
            ((System.Windows.Controls.Button)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnElementMouseEnter);
            break;
            case 10:
            ((DevExpress.Xpf.Editors.CheckEdit)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnElementMouseEnter);
            break;
            case 11:
            ((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.UIElement.MouseEnterEvent, new System.Windows.Input.MouseEventHandler(this.OnElementMouseEnter)));
            break;
            }
        }
    }
}

#pragma warning restore 1591
