using System.Linq;
using DevExpress.Mvvm;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;

namespace BRARIVIA.Docking.ViewModels;

public abstract partial class DockingViewModelBase<TSettings>
{
    /// <summary>
    /// Closes the panels of a tab group. Panels that ask before closing are listed in the closing-panels dialog
    /// first, and nothing is closed unless it is confirmed.
    /// </summary>
    private void ClosingGroupPanelsCommandExecute(LayoutGroup group)
    {
        if (group == null)
            return;

        var panels = group.GetItems().OfType<LayoutPanel>().Select(p => p.DataContext).OfType<IPanelViewModel>().ToArray();
        var closing = panels.RequestClosing(CloseReason.CloseGroupPanels).ToArray();
        if (closing.Length > 0
            && !this.GetService<IDialogService>(Constants.ServiceDialog).ShowClosingPanelsDialog(this,
                new ClosingPanelsConfig { Panels = closing, Title = Strings.ClosePanelTitle }))
            return;

        foreach (var panel in panels)
            panel.Close();
    }
}
