/*
 * Holds the user-editable settings for the Interactive Brokers connector and pushes them onto an
 * IBConnector. The constructor fills in defaults, and the Display and Required attributes describe
 * how each value is grouped, ordered and validated. OnApplySettings copies the values across,
 * splitting the endpoint into a separate host and port.
 */
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using Utils.Common.Network;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Net;

namespace BRARIVIA.InteractiveBrokers2
{
    /// <summary>
    /// Interactive Brokers connector settings.
    /// </summary>
    [DisplayName("Interactive Brokers")]
    [Logo("InteractiveBrokersLogo.png")]
    [Category("US and EU markets")]
    [HelpLink("https://support.example/knowledge-bases/2/articles/420-podklyuchenie-interactive-brokers")]
    public class IBConnectorSettings : BaseConnectorSettings<IBConnector>
    {
        public IBConnectorSettings()
        {
            // Defaults to the loopback address on port 7497; ToEndPoint parses the "host:port"
            // text.
            EndPoint = "127.0.0.1:7497".ToEndPoint();
            ClientId = 1;
            DomLevelsCount = 50;
        }

        /// <summary>
        /// Advertises market depth, current prices and historical quotes as one combined flag set.
        /// </summary>
        public override ConnectorFeatures Features => ConnectorFeatures.Level2DataSupport | ConnectorFeatures.CurrentPrices | ConnectorFeatures.HistoricalQuotes;

        [Display(Name = "Server address", GroupName = "Connector settings", Order = 10)]
        [Required(ErrorMessage = "Not specified.")]
        public EndPoint EndPoint { get; set; }

        [Display(Name = "Client ID", GroupName = "Connector settings", Order = 20)]
        [Required(ErrorMessage = "Not specified.")]
        public int ClientId { get; set; }

        [Display(Name = "Dom levels count", GroupName = "Connector settings", Order = 30)]
        [Required(ErrorMessage = "Not specified.")]
        public int DomLevelsCount { get; set; }

        protected override void OnApplySettings(IBConnector connector)
        {
            // The connector takes host and port separately, so the single EndPoint is split here.
            connector.Host = EndPoint.GetAddress();
            connector.Port = EndPoint.GetPort();
            connector.ClientId = ClientId;
            connector.DomLevelsCount = DomLevelsCount;
        }
    }
}
