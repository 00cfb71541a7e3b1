/*
 * A panel view model that becomes active whenever it is shown and inactive when hidden. Showing it
 * also asks the current layout panel service to re-measure, and closing hides it first.
 */
using BRARIVIA.Docking.Behaviors;

namespace BRARIVIA.Docking.ViewModels.Panels;
public class SinglePanelViewModel : PanelViewModelBase, ISinglePanelViewModel
{
    public SinglePanelViewModel(string viewModelKey) : base(viewModelKey)
    {
    }

    protected override void IsVisibleOnChanged(bool value)
    {
        base.IsVisibleOnChanged(value);
        IsActive = value;
        if(value)
            InvalidateMeasure();
    }

    public override void Close()
    {
        SetIsVisible(false);
        base.Close();
    }
    public void InvalidateMeasure()
    {
        var currentService = GetService<ICurrentLayoutPanelService>();
        // If no such service is registered, the re-measure request is skipped without error.
        if(currentService == null)
            return;
        currentService.InvalidateMeasure();
    }
}
