/*
 * Whenever the window this service is tied to changes, a DXDialogWindow has its footer area and
 * each of its footer buttons collapsed, so the dialog shows no footer; a ThemedWindow goes to its
 * own overload.
 */
using DevExpress.Mvvm.UI;

using DevExpress.Xpf.Core;

namespace BRARIVIA.Docking.Behaviors {
    public class HideCurrentWindowFooterBehavior : WindowAwareServiceBase {
        protected override void OnActualWindowChanged(System.Windows.Window oldWindow) {
            // ActualWindow is read once; a null window or any other window type matches neither
            // branch, so nothing is changed.
            System.Windows.Window actualWindow = ActualWindow;
            if (actualWindow is DXDialogWindow dialog) HideDialog(dialog);
            else if (actualWindow is ThemedWindow dialog1) HideDialog(dialog1);
        }

        void HideDialog(ThemedWindow window) {
        }


        void HideDialog(DXDialogWindow window) {
            window.ActualFooter.Visibility = System.Windows.Visibility.Collapsed;
            // The buttons are collapsed one by one as well as the footer container.
            foreach (DialogButton button in window.FooterButtons)
                button.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
