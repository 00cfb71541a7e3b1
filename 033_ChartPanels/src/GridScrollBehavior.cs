/*
 * Routes IPriceScale calls to the attached DevExpress grid view: the min and max calls shift the
 * vertical and horizontal scroll offsets, and SetValue scrolls a row into view.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Grid;

internal sealed class GridScrollBehavior : ServiceBaseGeneric<DataViewBase>, IPriceScale
{
    public GridScrollBehavior()
    {
        this.YieldToParent = true;
    }

    void IPriceScale.SetMinPrice(double offset) => this.AssociatedObject.ChangeVerticalScrollOffsetBy(offset);

    void IPriceScale.SetMaxPrice(double offset) => this.AssociatedObject.ChangeHorizontalScrollOffsetBy(offset);

    void IPriceScale.SetValue(object row) => this.AssociatedObject.ScrollIntoView(row);
}
