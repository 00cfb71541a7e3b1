/*
 * Defines the shared settings for RenvaTia connectors. It holds user-editable login, password,
 * display name and portfolio name, plus an environment number and token that a derived class fixes
 * through the constructor. OnApplySettings copies all of these onto a RenvaTiaConnector.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common;

namespace BRARIVIA.RenvaTia
{
    [Category("US and EU markets")]
    public abstract class BaseRenvaTiaConnectorSettings : BaseConnectorSettings<RenvaTiaConnector>,
        ILoginPasswordConnectorSettings
    {
        private readonly int _environment;
        private readonly string _token;

        protected BaseRenvaTiaConnectorSettings(int environment, string token)
        {
            // A null token is rejected at construction, so OnApplySettings never copies a null
            // token from this field to the connector.
            if (token == null)
                throw new ArgumentNullException(nameof(token));
            _environment = environment;
            _token = token;
        }

        /// <summary>
        /// Every derived settings type reports order and netting support unless it overrides this.
        /// </summary>
        public override ConnectorFeatures Features => ConnectorFeatures.Orders | ConnectorFeatures.Netting;
        
        [Display(Order = 1, GroupName = "Connection", Name = nameof(Strings.Login), ResourceType = typeof(Strings))]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.NotSpecified))]
        public string Login { get; set; }
        
        [Display(Order = 2, GroupName = "Connection", Name = nameof(Strings.Password), ResourceType = typeof(Strings))]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.NotSpecified))]
        public SecureString Password { get; set; }

        [Display(Order = 10, GroupName = "Common", Name = nameof(Strings.ConnectionName),
          Description = nameof(Strings.ConnectionNameDescription), ResourceType = typeof(Strings))]
        public string DisplayName
        {
            // DisplayName is only an alias for the inherited Name, so editing either one changes
            // both.
            get => Name;
            set => Name = value;
        }
        
        [Display(Order = 15, GroupName = "Common", Name = nameof(Strings.PortfolioName),
          Description = nameof(Strings.PortfolioNameDescription), ResourceType = typeof(Strings))]
        public string PortfolioName { get; set; }

        protected override void OnApplySettings(RenvaTiaConnector connector)
        {
            connector.Login = Login;
            // The secure password becomes a plain string for the connector; a null Password leaves
            // connector.Password null instead of throwing.
            connector.Password = Password?.ToSimpleString();
            // Token and environment come only from the constructor, so users cannot edit them.
            connector.Token = _token;
            connector.Environment = _environment;
            connector.PortfolioName = PortfolioName;
        }
    }
}
