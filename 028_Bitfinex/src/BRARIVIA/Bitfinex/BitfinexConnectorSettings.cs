/*
 * Holds the user-entered connection settings for the connector and copies them onto a
 * BitfinexConnector when settings are applied. Key and Secret are kept as SecureString here and
 * are turned into plain strings only in OnApplySettings. The account names get defaults in the
 * constructor, and the Display orders 10 to 40 fix the order of the four visible fields.
 */
namespace BRARIVIA.Bitfinex
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Security;
    using OBVENO.DataFeedsCore;
    using Attributes;
    using Core;
    using Utils.Common;

    [DisplayName("Bitfinex")]
    [Category("Crypto")]
    [HelpLink("https://support.example/knowledge-bases/2/articles/17167-podklyuchenie-bitfinex")]
    public class BitfinexConnectorSettings : BaseConnectorSettings<BitfinexConnector>
    {
        public BitfinexConnectorSettings()
        {
            // The defaults apply only until the user or stored settings overwrite these
            // properties.
            MarginAccount = "Margin funding";
            ExchangeAccount = "Exchange";
        }

        public override ConnectorFeatures Features =>
            ConnectorFeatures.OauthPortfolio | ConnectorFeatures.OauthSimulate | ConnectorFeatures.OauthLive;

        [Display(Order = 10)]
        [Required(ErrorMessage = "Not specified.")]
        public SecureString Key { get; set; }

        [Display(Order = 20)]
        [Required(ErrorMessage = "Not specified.")]
        public SecureString Secret { get; set; }

        [Display(Name = "Exchange account", Order = 30)]
        public string ExchangeAccount { get; set; }

        [Display(Name = "Margin account", Order = 40)]
        public string MarginAccount { get; set; }

        /// <summary>
        /// Hidden from the property grid, so it is never edited there, but it is still copied to
        /// the connector.
        /// </summary>
        [Browsable(false)]
        public bool PlacePostOnlyLimitOrders { get; set; }

        /// <summary>
        /// Copies each setting onto the connector one-for-one.
        /// </summary>
        protected override void OnApplySettings(BitfinexConnector connector)
        {
            connector.Key = Key.ToSimpleString();
            connector.Secret = Secret.ToSimpleString();
            connector.MarginAccount = MarginAccount;
            connector.ExchangeAccount = ExchangeAccount;
            connector.PlacePostOnlyLimitOrders = PlacePostOnlyLimitOrders;
        }
    }
}
