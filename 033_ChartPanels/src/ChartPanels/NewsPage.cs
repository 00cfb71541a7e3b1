/*
 * Shows a grid of news articles and renders the selected one as rich text. When the selection
 * changes, the article's HTML message is turned into flow-document blocks and placed into
 * ContentDocument, followed by a source line with a hyperlink when the article has a Uri. Clicking
 * such a hyperlink reaches OnHyperlinkRequestNavigate through a style event setter, and that
 * handler passes the link's Uri to the view model's OpenNewsCommand. The view model is taken from
 * DataContext whenever it changes to a NewsListViewModel.
 */
namespace ChartPanels {

[System.Runtime.InteropServices.GuidAttribute("9E6A30B4-7358-4E60-8D96-07D5C03969C3")]
internal sealed class NewsPage : 
    global::System.Windows.Controls.UserControl, 
    global::System.Windows.Markup.IComponentConnector, global::System.Windows.Markup.IStyleConnector {
    
    /// <summary>
    /// Holds the last NewsListViewModel seen in DataContext; a later null or other DataContext does
    /// not clear it.
    /// </summary>
    private NewsListViewModel viewModel;
    
    /// <summary>
    /// The Blocks collection of ContentDocument, kept so that all article content can be written
    /// straight into it.
    /// </summary>
    private readonly global::System.Windows.Documents.BlockCollection contentBlocks;
    
    internal global::DevExpress.Xpf.Grid.GridControl ArticleGrid;
    
    internal global::DevExpress.Xpf.Grid.GridColumn TitleColumn;
    
    internal global::DevExpress.Xpf.Grid.GridColumn SourceColumn;
    
    internal global::DevExpress.Xpf.Grid.GridColumn LinkColumn;
    
    internal global::System.Windows.Documents.FlowDocument ContentDocument;
    
    private bool contentLoaded;
    
    public NewsPage() {
        this.InitializeComponent();
        this.DataContextChanged += new global::System.Windows.DependencyPropertyChangedEventHandler(this.OnDataContextChanged);
        // This must follow InitializeComponent, because ContentDocument is only assigned when the
        // loaded markup calls Connect with id 6.
        this.contentBlocks = this.ContentDocument.Blocks;
    }
    
    private void OnDataContextChanged(object sender, global::System.Windows.DependencyPropertyChangedEventArgs e) {
        NewsListViewModel newViewModel = e.NewValue as NewsListViewModel;
        if (newViewModel != null) {
            this.viewModel = newViewModel;
        }
    }
    
    private void OnArticleSelectionChanged(object sender, global::DevExpress.Xpf.Grid.GridSelectionChangedEventArgs e) {
        // The panel is cleared first, so clearing the selection, or picking an item that is not a
        // Notification, leaves it empty instead of showing the previous article.
        this.contentBlocks.Clear();
        Notification notification = ((global::DevExpress.Xpf.Grid.GridControl)sender).SelectedItem as Notification;
        if (notification == null) {
            return;
        }
        global::System.Windows.Documents.Block[] messageBlocks = global::System.Linq.Enumerable.ToArray(this.ParseMessage(notification.Message));
        // A message that parses to no blocks shows nothing, and the source line is then left out
        // as well, even when a Uri exists.
        if (!ArrayValidator.HasItems<global::System.Windows.Documents.Block>(messageBlocks)) {
            return;
        }
        this.contentBlocks.AddRange(messageBlocks);
        if (notification.Uri != null) {
            global::System.Windows.Documents.Block sourceBlock = this.CreateSourceBlock(notification.Source, notification.Uri);
            this.contentBlocks.Add(sourceBlock);
        }
    }
    
    /// <summary>
    /// Builds one paragraph: a label whose text is bound one-way to a path on a resource looked up
    /// by key (FindResource throws if the key is missing), then a fixed text run, then a hyperlink
    /// that shows the source name and points at the Uri. The paragraph is wrapped in a Section so
    /// it can be added as a single block.
    /// </summary>
    private global::System.Windows.Documents.Block CreateSourceBlock(string source, global::System.Uri uri) {
        global::System.Windows.Documents.Run label = new global::System.Windows.Documents.Run();
        label.SetBinding(global::System.Windows.Documents.Run.TextProperty, new global::System.Windows.Data.Binding(EmbeddedStringLoader.Lookup(1805276338)) {
                    Source = this.FindResource(EmbeddedStringLoader.Lookup(1805334613)), 
                    Mode = global::System.Windows.Data.BindingMode.OneWay});
        global::System.Windows.Documents.Section section = new global::System.Windows.Documents.Section();
        global::System.Windows.Documents.BlockCollection sectionBlocks = section.Blocks;
        global::System.Windows.Documents.Paragraph paragraph = new global::System.Windows.Documents.Paragraph();
        paragraph.Inlines.Add(label);
        paragraph.Inlines.Add(new global::System.Windows.Documents.Run(EmbeddedStringLoader.Lookup(1805336453)));
        global::System.Windows.Documents.InlineCollection inlines = paragraph.Inlines;
        global::System.Windows.Documents.Hyperlink link = new global::System.Windows.Documents.Hyperlink() {
                NavigateUri = uri};
        link.Inlines.Add(new global::System.Windows.Documents.Run(source));
        inlines.Add(link);
        sectionBlocks.Add(paragraph);
        return section;
    }
    
    /// <summary>
    /// Converts HTML to XAML and parses it. A null or whitespace message gives no blocks. A parsed
    /// Section is wrapped as a single block; a parsed FlowDocument gives up its blocks; any other
    /// result that is not a block sequence also gives no blocks.
    /// </summary>
    private global::System.Collections.Generic.IEnumerable<global::System.Windows.Documents.Block> ParseMessage(string message) {
        if (global::Utils.Common.StringExtensions.IsNullOrWhiteSpace(message)) {
            return global::System.Linq.Enumerable.Empty<global::System.Windows.Documents.Block>();
        }
        object parsed = global::System.Windows.Markup.XamlReader.Parse(global::BRARIVIA.Docking.HtmlToXaml.HtmlToXamlConverter.ConvertHtmlToXaml(message, global::BRARIVIA.Docking.HtmlToXaml.XamlOutputTypes.FlowDocument));
        global::System.Windows.Documents.Section section = parsed as global::System.Windows.Documents.Section;
        if (section != null) {
            return global::System.Linq.Enumerable.Repeat<global::System.Windows.Documents.Section>(section, 1);
        }
        global::System.Windows.Documents.FlowDocument document = parsed as global::System.Windows.Documents.FlowDocument;
        if (document != null) {
            // The blocks are copied into an array before clearing. Clearing detaches them from the
            // parsed document so they can be added to ContentDocument, and enumerating the live
            // collection afterwards would give nothing.
            global::System.Windows.Documents.Block[] documentBlocks = global::System.Linq.Enumerable.ToArray(document.Blocks);
            document.Blocks.Clear();
            return documentBlocks;
        }
        global::System.Collections.Generic.IEnumerable<global::System.Windows.Documents.Block> parsedBlocks = parsed as global::System.Collections.Generic.IEnumerable<global::System.Windows.Documents.Block>;
        if (parsedBlocks != null) {
            return parsedBlocks;
        }
        return global::System.Linq.Enumerable.Empty<global::System.Windows.Documents.Block>();
    }
    
    private void OnHyperlinkRequestNavigate(object sender, global::System.Windows.Navigation.RequestNavigateEventArgs e) {
        // Navigation is not done here; the Uri is handed to the command, and nothing happens when
        // the view model has no command.
        global::DevExpress.Mvvm.IDelegateCommand command = this.viewModel.OpenNewsCommand;
        if (command == null) {
            return;
        }
        global::DevExpress.Xpf.Editors.Helpers.CommandExtensions.TryExecute(command, e.Uri);
    }
    
    /// <summary>
    /// Loads the page's markup at most once, because the contentLoaded flag makes any repeated call
    /// return at once.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
    public void InitializeComponent() {
        if (this.contentLoaded) {
            return;
        }
        this.contentLoaded = true;
        global::System.Uri xaml = new global::System.Uri(EmbeddedStringLoader.Lookup(1805276291), global::System.UriKind.Relative);
        global::System.Windows.Application.LoadComponent(this, xaml);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
    internal global::System.Delegate CreateEventDelegate(global::System.Type delegateType, string handler) {
        // Creates a delegate, bound to this page, for a handler named in the markup.
        return global::System.Delegate.CreateDelegate(delegateType, this, handler);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
        // Each connection id from the loaded markup is stored in its matching field. Id 2 also
        // subscribes to the grid's selection changes, which drive the content panel.
        switch (connectionId)
        {
        case 2:
            this.ArticleGrid = ((global::DevExpress.Xpf.Grid.GridControl)(target));
            this.ArticleGrid.SelectionChanged += new global::DevExpress.Xpf.Grid.GridSelectionChangedEventHandler(this.OnArticleSelectionChanged);
            return;
        case 3:
            this.TitleColumn = ((global::DevExpress.Xpf.Grid.GridColumn)(target));
            return;
        case 4:
            this.SourceColumn = ((global::DevExpress.Xpf.Grid.GridColumn)(target));
            return;
        case 5:
            this.LinkColumn = ((global::DevExpress.Xpf.Grid.GridColumn)(target));
            return;
        case 6:
            this.ContentDocument = ((global::System.Windows.Documents.FlowDocument)(target));
            return;
        default:
            this.contentLoaded = true;
            return;
        }
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    void global::System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
        // Id 1 is a style, and an event setter added to it sends RequestNavigate from hyperlinks
        // under that style into OnHyperlinkRequestNavigate.
        if (connectionId == 1) {
            global::System.Windows.EventSetter setter = new global::System.Windows.EventSetter();
            setter.Event = global::System.Windows.Documents.Hyperlink.RequestNavigateEvent;
            setter.Handler = new global::System.Windows.Navigation.RequestNavigateEventHandler(this.OnHyperlinkRequestNavigate);
            ((global::System.Windows.Style)(target)).Setters.Add(setter);
        }
    }
}
}
