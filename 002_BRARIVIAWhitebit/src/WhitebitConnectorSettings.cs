/*
 * Holds the user-editable settings of the Whitebit connector. The Display attributes drive labels,
 * groups and ordering, and Required marks the key and secret as mandatory. OnApplySettings copies
 * the values into the connector's ApiSettings and unwraps the secure strings into plain strings on
 * the way.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common;

namespace BRARIVIA.Whitebit
{
    [Category("Crypto")]
    [DisplayName("Whitebit")]
    public class WhitebitConnectorSettings : BaseConnectorSettings<WhitebitConnector>
    {

        [Display(ResourceType = typeof(Strings), Description = "ApiKeyDescription", Name = "ApiKey", GroupName = "Connection", Order = 1)]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "NotSpecified")]
        public SecureString Key { get; set; }

        [Display(ResourceType = typeof(Strings), Name = "PrivateKey", GroupName = "Connection", Order = 2)]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "NotSpecified")]
        public SecureString Secret { get; set; }

        /// <summary>
        /// Proxies the base Name, so editing the connection name renames the connector settings
        /// itself.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "ConnectionName", Description = "ConnectionNameDescription", GroupName = "Common", Order = 10)]
        public string DisplayName
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "PortfolioName", Description = "PortfolioNameDescription", GroupName = "Common", Order = 15)]
        public string PortfolioName { get; set; }

        /// <summary>The REST API's address.</summary>
        [Display(ResourceType = typeof(Strings), Name = "Address", GroupName = "Connection", Order = 20)]
        public string RestAddress { get; set; } = RestMessages.RestUrls.BaseRestAddress;

        /// <summary>The stream's address.</summary>
        [Display(ResourceType = typeof(Strings), Name = "Address", GroupName = "Connection", Order = 21)]
        public string WebSocketAddress { get; set; } = "wss://api.whitebit.com/ws";

        /// <summary>
        /// The connector offers connection, portfolio and history.
        /// </summary>
        public override ConnectorFeatures Features => ConnectorFeatures.Connection | ConnectorFeatures.Portfolio | ConnectorFeatures.History;

        /// <summary>
        /// Copies every setting into the connector's ApiSettings, replacing whatever values the
        /// connector held before.
        /// </summary>
        protected override void OnApplySettings(WhitebitConnector connector)
        {
            // A null SecureString, or one that unwraps to null, falls back to the same default key
            // that WhitebitApiSettings starts with. The secret on the next line follows the same
            // rule.
            connector.ApiSettings.Key = ((Key == null) ? null : Key.ToSimpleString()) ?? ResourceStrings.GetString(-1222491686);
            connector.ApiSettings.Secret = ((Secret == null) ? null : Secret.ToSimpleString()) ?? ResourceStrings.GetString(-1222488575);
            // PortfolioName is copied as is, so a null here replaces the empty-string default of
            // WhitebitApiSettings.
            connector.ApiSettings.PortfolioName = PortfolioName;
            connector.ApiSettings.RestUrl = RestAddress;
            connector.ApiSettings.WsUrl = WebSocketAddress;
        }
    }
}
