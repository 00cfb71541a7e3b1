/*
 * Chooses a data template by the runtime type of the item, from five templates set through
 * properties. The checks run in order and the first matching type wins. A matching type whose
 * template property was never set yields null.
 */
namespace ChartPanels {

internal sealed class WizardTemplateSelector : global::System.Windows.Controls.DataTemplateSelector {
    
    private global::System.Windows.DataTemplate loadingTemplate;
    
    private global::System.Windows.DataTemplate articleTemplate;
    
    private global::System.Windows.DataTemplate headerTemplate;
    
    private global::System.Windows.DataTemplate contentTemplate;
    
    private global::System.Windows.DataTemplate footerTemplate;
    
    public global::System.Windows.DataTemplate LoadingTemplate {
        get {
            return this.loadingTemplate;
        }
        set {
            this.loadingTemplate = value;
        }
    }
    
    public global::System.Windows.DataTemplate ArticleTemplate {
        get {
            return this.articleTemplate;
        }
        set {
            this.articleTemplate = value;
        }
    }
    
    public global::System.Windows.DataTemplate HeaderTemplate {
        get {
            return this.headerTemplate;
        }
        set {
            this.headerTemplate = value;
        }
    }
    
    public global::System.Windows.DataTemplate ContentTemplate {
        get {
            return this.contentTemplate;
        }
        set {
            this.contentTemplate = value;
        }
    }
    
    public global::System.Windows.DataTemplate FooterTemplate {
        get {
            return this.footerTemplate;
        }
        set {
            this.footerTemplate = value;
        }
    }
    
    public override global::System.Windows.DataTemplate SelectTemplate(object item, global::System.Windows.DependencyObject container) {
        if (item is RateWizardPage) {
            return this.LoadingTemplate;
        }
        if (item is ResultPage) {
            return this.ArticleTemplate;
        }
        if (item is NegativeRateComments) {
            return this.HeaderTemplate;
        }
        if (item is CommentTemplates) {
            return this.ContentTemplate;
        }
        if (item is PositiveRateComments) {
            return this.FooterTemplate;
        }
        // An item that matches none of the types, null included, goes to the base selector, which
        // returns no template.
        return base.SelectTemplate(item, container);
    }
}
}
