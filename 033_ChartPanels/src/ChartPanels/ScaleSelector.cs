/*
 * Edits a chart's price scale through a popup bound to the SmartDomViewModel in DataContext.
 * Opening the popup copies the custom scale, the auto-scale flag and the selected instrument's
 * auto scale into the editors. Pressing the apply button closes the popup, writes the editors back
 * into TradingSettings and runs ChangeScaleCommand. When the popup closes any other way, nothing
 * is written back.
 */
namespace ChartPanels {

public sealed class ScaleSelector : 
    global::System.Windows.Controls.ItemsControl, 
    global::System.Windows.Markup.IComponentConnector {
    
    internal global::DevExpress.Xpf.Bars.BarSplitButtonItem SettingsButton;
    
    internal global::DevExpress.Xpf.Bars.PopupControlContainer ScalePopup;
    
    internal global::System.Windows.Controls.CheckBox AutoScaleCheckBox;
    
    internal global::System.Windows.Controls.Label ScaleLabel;
    
    internal global::DevExpress.Xpf.Editors.SpinEdit ScaleSpinEdit;
    
    private bool contentLoaded;
    
    public ScaleSelector() {
        this.InitializeComponent();
    }
    
    /// <summary>
    /// Casts DataContext directly, so it must hold a SmartDomViewModel whenever the popup opens or
    /// the apply button is clicked.
    /// </summary>
    private SmartDomViewModel ViewModel {
        get {
            return (SmartDomViewModel)this.DataContext;
        }
    }
    
    private void OnScalePopupToggled(object sender, global::System.EventArgs e) {
        // This handler is wired to both Opened and Closed, but only the open case refreshes the
        // editors, so each opening shows the current settings and drops any edits that were not
        // applied.
        if (!this.ScalePopup.IsOpen) {
            return;
        }
        SmartDomViewModel viewModel = this.ViewModel;
        this.ScaleSpinEdit.Value = viewModel.TradingSettings.CustomScale;
        this.ScaleLabel.Content = global::BRARIVIA.Controls.ControlExtensions.GetAutoScale((global::SyveFen.IInstrument)viewModel.SelectedInstrument, true);
        this.AutoScaleCheckBox.IsChecked = viewModel.TradingSettings.UseAutoScale;
    }
    
    private void OnApplyScaleClick(object sender, global::System.Windows.RoutedEventArgs e) {
        this.ScalePopup.ClosePopup();
        SmartDomViewModel viewModel = this.ViewModel;
        // The spin value is cast to int, which drops any fraction: 12.7 becomes 12.
        viewModel.TradingSettings.CustomScale = (int)this.ScaleSpinEdit.Value;
        SmartDomSettingsViewModel settings = viewModel.TradingSettings;
        // An indeterminate (null) check state counts as false.
        settings.UseAutoScale = this.AutoScaleCheckBox.IsChecked == true;
        // The command runs last, after both settings have been written.
        CommandExtensions2.ExecuteIfCanExecute(viewModel.ChangeScaleCommand, null);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
    public void InitializeComponent() {
        if (this.contentLoaded) {
            return;
        }
        this.contentLoaded = true;
        global::System.Uri xaml = new global::System.Uri(EmbeddedStringLoader.Lookup(1805275986), global::System.UriKind.Relative);
        global::System.Windows.Application.LoadComponent(this, xaml);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
        // Stores each control from the markup. Id 2 subscribes to the popup's open and close
        // events, and id 6 is a button whose Click applies the scale.
        switch (connectionId)
        {
        case 1:
            this.SettingsButton = ((global::DevExpress.Xpf.Bars.BarSplitButtonItem)(target));
            return;
        case 2:
            this.ScalePopup = ((global::DevExpress.Xpf.Bars.PopupControlContainer)(target));
            this.ScalePopup.Opened += new global::System.EventHandler(this.OnScalePopupToggled);
            this.ScalePopup.Closed += new global::System.EventHandler(this.OnScalePopupToggled);
            return;
        case 3:
            this.AutoScaleCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            return;
        case 4:
            this.ScaleLabel = ((global::System.Windows.Controls.Label)(target));
            return;
        case 5:
            this.ScaleSpinEdit = ((global::DevExpress.Xpf.Editors.SpinEdit)(target));
            return;
        case 6:
            ((global::System.Windows.Controls.Button)(target)).Click += new global::System.Windows.RoutedEventHandler(this.OnApplyScaleClick);
            return;
        default:
            this.contentLoaded = true;
            return;
        }
    }
}
}
