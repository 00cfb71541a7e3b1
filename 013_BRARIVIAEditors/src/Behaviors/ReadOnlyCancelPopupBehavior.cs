/*
 * Stops a popup editor from opening its dropdown while it is read-only by cancelling PopupOpening.
 * When the editor is editable, the event is left uncancelled and the popup opens normally.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;

namespace BRARIVIA.Editors.Behaviors
{
    public class ReadOnlyCancelPopupBehavior : Behavior<PopupBaseEdit>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PopupOpening += AssociatedObject_PopupOpening;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PopupOpening -= AssociatedObject_PopupOpening;
        }

        private void AssociatedObject_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            var edit = (BaseEdit)sender;
            e.Cancel = edit.IsReadOnly;
        }
    }
}
