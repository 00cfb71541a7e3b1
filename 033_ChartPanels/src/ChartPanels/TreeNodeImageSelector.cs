/*
 * Picks the icon for each tree list row by drawing a geometry chosen by the row's item type. A row
 * whose data is an IProblemTreeNode, with a type present in ImageGeometries, gets a drawn image,
 * and every other row falls back to the base selector.
 */
namespace ChartPanels {

internal sealed class TreeNodeImageSelector : global::DevExpress.Xpf.Grid.TreeListNodeImageSelector {
    
    private global::System.Collections.Generic.Dictionary<DrawingObjectType, global::System.Windows.Media.Geometry> imageGeometries;
    
    public TreeNodeImageSelector() {
        this.ImageGeometries = new global::System.Collections.Generic.Dictionary<DrawingObjectType, global::System.Windows.Media.Geometry>();
    }
    
    public global::System.Collections.Generic.Dictionary<DrawingObjectType, global::System.Windows.Media.Geometry> ImageGeometries {
        get {
            return this.imageGeometries;
        }
        set {
            this.imageGeometries = value;
        }
    }
    
    /// <summary>
    /// Fills the geometry with the view's Foreground brush, so icons follow the text colour; a new
    /// image is built on every call.
    /// </summary>
    private global::System.Windows.Media.ImageSource CreateImage(global::System.Windows.Media.Geometry geometry, global::DevExpress.Xpf.Grid.TreeList.TreeListRowData rowData) {
        global::System.Windows.Media.GeometryDrawing drawing = new global::System.Windows.Media.GeometryDrawing();
        drawing.Geometry = geometry;
        drawing.Brush = rowData.View.Foreground;
        return new global::System.Windows.Media.DrawingImage(drawing);
    }
    
    public override global::System.Windows.Media.ImageSource Select(global::DevExpress.Xpf.Grid.TreeList.TreeListRowData rowData) {
        IProblemTreeNode node = rowData.Row as IProblemTreeNode;
        global::System.Windows.Media.Geometry geometry;
        // A node type with no entry falls back to the base image, the same as a row that is not a
        // problem node.
        if (node == null || !this.ImageGeometries.TryGetValue(node.ItemType, out geometry)) {
            return base.Select(rowData);
        }
        return this.CreateImage(geometry, rowData);
    }
}
}
