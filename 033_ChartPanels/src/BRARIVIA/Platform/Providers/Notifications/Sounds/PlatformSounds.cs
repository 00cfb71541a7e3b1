/*
 * Lists the platform's sound events. Each member has a DisplayAttribute whose Name is a resource
 * key on the Strings type, so DisplayAttribute.GetName returns the localized text rather than the
 * key itself. The members are numbered 0 to 10 in declaration order.
 */
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Platform.Providers.Notifications.Sounds
{
    public enum PlatformSounds
    {
        [Display(ResourceType = typeof(Strings), Name = "DisconnectSound")]
        Disconnect,

        /// <summary>
        /// The resource key names an account while the member is called ConnectorConnected; the
        /// key, not the member name, chooses the displayed text.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "AccountConnectedSound")]
        ConnectorConnected,

        [Display(ResourceType = typeof(Strings), Name = "AccountDisconnectedSound")]
        ConnectorDisconnected,

        [Display(ResourceType = typeof(Strings), Name = "ConnectSound")]
        Connect,

        [Display(ResourceType = typeof(Strings), Name = "OrderFilledSound")]
        OrderFill,

        [Display(ResourceType = typeof(Strings), Name = "OrderPlacedSound")]
        OrderPlaced,

        [Display(ResourceType = typeof(Strings), Name = "StopOrderFilledSound")]
        StopOrderFill,

        [Display(ResourceType = typeof(Strings), Name = "OrderModifyedSound")]
        OrderModifyed,

        [Display(ResourceType = typeof(Strings), Name = "OrderCanceledSound")]
        OrderCanceled,

        [Display(ResourceType = typeof(Strings), Name = "OrderRejectedSound")]
        OrderRejected,

        [Display(ResourceType = typeof(Strings), Name = "OrderModifyErrorSound")]
        OrderModifyError
    }
}
