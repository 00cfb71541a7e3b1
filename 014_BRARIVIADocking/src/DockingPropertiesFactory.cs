/*
 * Builds a DockingProperties instance from a resolved IDockingPropertiesProvider and falls back to
 * an empty instance when anything fails.
 */
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;

namespace BRARIVIA.Docking;

public sealed class DockingPropertiesFactory
{
    public DockingProperties GetResourceInstance()
    {
        try
        {
            var provider = this.Resolve<IDockingPropertiesProvider>();
            return new DockingProperties
            {
                ApplicationIconImageSource = provider.GetApplicationIconImageSource(),
                ApplicationIconGeometry = provider.GetApplicationIconGeometry(),
                FloatGroupCaptionFormat = provider.GetFloatGroupCaptionFormat()
            };
        }
        catch
        {
            // Any exception from resolving the provider or from one of its three getters lands
            // here. The method therefore never returns null, and all three properties keep their
            // default null.
            return new DockingProperties();
        }
    }
}
