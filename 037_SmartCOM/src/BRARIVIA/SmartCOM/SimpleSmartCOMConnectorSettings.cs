/*
 * Holds the SmartCOM connection settings a user edits, with display names, grouping and order for
 * a settings editor and required-field checks on server, login and password. When settings are
 * applied, the server string is parsed into an endpoint and split into address and port, and the
 * other values are copied onto the connector as they are.
 */
using System.ComponentModel.DataAnnotations;

using BRARIVIA.Attributes.Editors;
using BRARIVIA.Core;
using Utils.Common.Network;

namespace BRARIVIA.SmartCOM
{
    /// <summary> Simple SmartCOM Connector Settings </summary>
    public class SimpleSmartCOMConnectorSettings : BaseConnectorSettings<SmartCOMConnector>
    {
        public SimpleSmartCOMConnectorSettings()
        {
            // Goes through the property setter, so the 1 to 6 clamp applies even to this default.
            LoggingLevel = 2;
            SkipWrongSecurities = true;

            EndPoint = "192.168.253.1";
        }

        /// <summary>
        /// Only these three capabilities are declared for this connector.
        /// </summary>
        public override ConnectorFeatures Features => ConnectorFeatures.Securities | ConnectorFeatures.Portfolios | ConnectorFeatures.Orders;

        [Display(Name = "Server address", GroupName = "Connector settings", Order = 10)]
        [Required(ErrorMessage = "Not specified.")]
        public string EndPoint { get; set; }

        [Display(Name = "Login", GroupName = "Connector settings", Order = 20)]
        [Required(ErrorMessage = "Not specified.")]
        public string Login { get; set; }

        [Display(Name = "Password", GroupName = "Connector settings", Order = 30)]
        [Required(ErrorMessage = "Not specified.")]
        public string Password { get; set; }

        [Display(Name = "Logging level", GroupName = "Connector settings", Order = 40)]
        public int LoggingLevel
        {
            get => loggingLevel;
            // Clamps any value into 1 to 6: 0 becomes 1, 9 becomes 6, and 4 stays 4.
            set => loggingLevel = System.Math.Max(1, System.Math.Min(value, 6));
        }

        [Display(Name = "Skip wrong securities", GroupName = "Connector settings", Order = 50)]
        public bool SkipWrongSecurities { get; set; }

        protected override void OnApplySettings(SmartCOMConnector connector)
        {
            // Address and port both come from this one parsed endpoint, so the server string has
            // to parse into both parts.
            System.Net.EndPoint serverEndpoint = NetworkExtensions.ToEndPoint(EndPoint);
            connector.Address = serverEndpoint.GetAddress();
            connector.Port = serverEndpoint.GetPort();
            connector.Login = Login;
            connector.Password = Password;
            connector.SmartComLogLevel = LoggingLevel;
            connector.SkipWrongSecurities = SkipWrongSecurities;
        }

        public override string ToString()
        {
            // Leaves the password out of the text form.
            return $@"Login: {Login} Server: {EndPoint}";
        }

        private int loggingLevel;
    }
}
