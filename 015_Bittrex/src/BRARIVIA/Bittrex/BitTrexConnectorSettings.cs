/*
 * Settings for a BitTrex connector that offer streaming and historical data and require an API key
 * and secret. Both are held as secure strings, with the key shown before the secret by display
 * order. When settings are applied, both are copied onto the connector as plain strings.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using Utils.Common;

namespace BRARIVIA.Bittrex
{
    [DisplayName("BitTrex")]
    [Category("Crypto")]
    [HelpLink("https://support.example/knowledge-bases/2/articles/18044-podklyuchenie-bittrex")]
    public class BitTrexConnectorSettings : BaseConnectorSettings<BittrexConnector>
    {
        #region Properties

        /// <summary>
        /// Both feature flags are combined with a bitwise OR.
        /// </summary>
        public override ConnectorFeatures Features => ConnectorFeatures.Streaming | ConnectorFeatures.Historical;

        [Display(Order = 10)]
        [Required(ErrorMessage = "Not specified.")]
        public SecureString Key
        {
            get;
            set;
        }

        [Display(Order = 20)]
        [Required(ErrorMessage = "Not specified.")]
        public SecureString Secret
        {
            get;
            set;
        }

        #endregion

        #region Protected methods

        protected override void OnApplySettings(BittrexConnector connector)
        {
            // The connector receives plain-string copies of both secure values.
            connector.Key = Key.ToSimpleString();
            connector.Secret = Secret.ToSimpleString();
        }

        #endregion
    }
}
