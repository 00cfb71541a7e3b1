/*
 * Lets a popup be resized by dragging thumbs from its control template. A corner grip changes
 * width and height, a right thumb changes only width, and a bottom thumb changes only height.
 * OnApplyTemplate finds the thumbs and subscribes to their drag events, and each handler passes
 * only the axes it moves on to Resize. Resize writes the new size onto the owner given to the
 * constructor, not onto this container, and never lets it fall below the owner's minimum.
 */
namespace ChartPanels {

[System.Windows.TemplatePartAttribute(Name="PART_SizeGrip", Type=typeof(global::System.Windows.Controls.Primitives.Thumb))]
[System.Windows.TemplatePartAttribute(Name="PART_Right", Type=typeof(global::System.Windows.Controls.Primitives.Thumb))]
[System.Windows.TemplatePartAttribute(Name="PART_Bottom", Type=typeof(global::System.Windows.Controls.Primitives.Thumb))]
internal sealed class ResizablePopupContainer : global::DevExpress.Xpf.Bars.PopupContainer {
    
    /// <summary>
    /// Receives every size change, and its MinWidth and MinHeight are the lower bounds that Resize
    /// uses.
    /// </summary>
    private readonly ThemePopupContainer owner;
    
    private global::System.Windows.Controls.Primitives.Thumb sizeGripThumb;
    
    private global::System.Windows.Controls.Primitives.Thumb rightThumb;
    
    private global::System.Windows.Controls.Primitives.Thumb bottomThumb;
    
    public ResizablePopupContainer(ThemePopupContainer owner) {
        this.owner = owner;
    }
    
    public override void OnApplyTemplate() {
        // Handlers are detached from the thumbs of any earlier template first, so reapplying a
        // template never leaves a thumb subscribed twice or an old thumb still changing the size.
        if (this.sizeGripThumb != null) {
            this.sizeGripThumb.DragDelta -= new global::System.Windows.Controls.Primitives.DragDeltaEventHandler(this.OnSizeGripDragDelta);
        }
        if (this.rightThumb != null) {
            this.rightThumb.DragDelta -= new global::System.Windows.Controls.Primitives.DragDeltaEventHandler(this.OnRightDragDelta);
        }
        if (this.bottomThumb != null) {
            this.bottomThumb.DragDelta -= new global::System.Windows.Controls.Primitives.DragDeltaEventHandler(this.OnBottomDragDelta);
        }
        base.OnApplyTemplate();
        this.sizeGripThumb = base.GetTemplateChild(EmbeddedStringLoader.Lookup(1805329436)) as global::System.Windows.Controls.Primitives.Thumb;
        this.rightThumb = base.GetTemplateChild(EmbeddedStringLoader.Lookup(1805329648)) as global::System.Windows.Controls.Primitives.Thumb;
        this.bottomThumb = base.GetTemplateChild(EmbeddedStringLoader.Lookup(1805329601)) as global::System.Windows.Controls.Primitives.Thumb;
        // A thumb the template lacks stays null and is skipped, so a template may offer any subset
        // of the three.
        if (this.sizeGripThumb != null) {
            this.sizeGripThumb.DragDelta += new global::System.Windows.Controls.Primitives.DragDeltaEventHandler(this.OnSizeGripDragDelta);
        }
        if (this.rightThumb != null) {
            this.rightThumb.DragDelta += new global::System.Windows.Controls.Primitives.DragDeltaEventHandler(this.OnRightDragDelta);
        }
        if (this.bottomThumb != null) {
            this.bottomThumb.DragDelta += new global::System.Windows.Controls.Primitives.DragDeltaEventHandler(this.OnBottomDragDelta);
        }
    }
    
    private void OnBottomDragDelta(object sender, global::System.Windows.Controls.Primitives.DragDeltaEventArgs e) {
        this.Resize(null, e.VerticalChange);
    }
    
    private void OnSizeGripDragDelta(object sender, global::System.Windows.Controls.Primitives.DragDeltaEventArgs e) {
        this.Resize(e.HorizontalChange, e.VerticalChange);
    }
    
    private void OnRightDragDelta(object sender, global::System.Windows.Controls.Primitives.DragDeltaEventArgs e) {
        this.Resize(e.HorizontalChange, null);
    }
    
    /// <summary>
    /// A null argument leaves that axis alone. The new size is the current rendered size plus the
    /// drag delta, clamped to the owner's minimum: with ActualWidth 300, a change of -50 and
    /// MinWidth 280, the width of 250 is raised to 280.
    /// </summary>
    private void Resize(double? horizontalChange, double? verticalChange) {
        if (horizontalChange.HasValue) {
            double width = this.ActualWidth + horizontalChange.Value;
            // An unset minimum reads as NaN, and Math.Max would return NaN for it, so it is
            // treated as 0 to keep a real size.
            double minWidth = this.ZeroIfNaN(this.owner.MinWidth);
            this.owner.Width = global::System.Math.Max(width, minWidth);
        }
        if (verticalChange.HasValue) {
            double height = this.ActualHeight + verticalChange.Value;
            double minHeight = this.ZeroIfNaN(this.owner.MinHeight);
            this.owner.Height = global::System.Math.Max(height, minHeight);
        }
    }
    
    private double ZeroIfNaN(double value) {
        if (double.IsNaN(value)) {
            return 0D;
        }
        return value;
    }
}
}
