/*
 * Four server item kinds, numbered 0 to 3 in declaration order.
 */
namespace BRARIVIA.Platform.Settings.Connectors
{
    public enum ServerItemTypes
    {
        Auth,
        Router,
        Gate,
        RecorderService
    }
}
