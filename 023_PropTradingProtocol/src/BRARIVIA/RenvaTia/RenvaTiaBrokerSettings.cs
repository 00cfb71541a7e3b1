// ReSharper disable once CheckNamespace

namespace BRARIVIA.RenvaTia;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using BRARIVIA.Core;
using BRARIVIA.Localization;

/// <summary>
/// Passes 0 and a string looked up from StringTable to the base constructor; the stage variant
/// passes the same string but 1 instead of 0.
/// </summary>
[DisplayName("RenvaTia")]
public class RenvaTiaConnectorSettings : BaseRenvaTiaConnectorSettings
{
    public RenvaTiaConnectorSettings()
        : base(0, StringTable.bx(1406917113))
    {
    }

    public override ConnectorSettingsTypes SettingsTypes => ConnectorSettingsTypes.Both;
}

/// <summary>
/// Passes an empty second argument to the base and exposes two Connection-group fields, AuthToken
/// and DemoAccount, both marked Required with the NotSpecified message.
/// </summary>
[DisplayName("RenvaTia (dev)")]
public class RenvaTiaDevConnectorSettings : BaseRenvaTiaConnectorSettings
{
    private string _authToken;
    private bool _demoAccount;
    
    public RenvaTiaDevConnectorSettings()
        : base(0, string.Empty)
    {
    }

    [Display(Order = 3,
        GroupName = nameof(Strings.Connection),
        Name = nameof(Strings.AuthToken),
        ResourceType = typeof(Strings))]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.NotSpecified))]
    public string AuthToken
    {
        get => _authToken;
        set => _authToken = value;
    }
    
    [Display(Order = 3,
        GroupName = nameof(Strings.Connection),
        Name = nameof(Strings.DemoAccount),
        ResourceType = typeof(Strings))]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.NotSpecified))]
    public bool DemoAccount
    {
        get => _demoAccount;
        set => _demoAccount = value;
    }
    
    /// <summary>
    /// Calls the base first, then maps DemoAccount to connector.Environment (true gives 1, false
    /// gives 0) and copies AuthToken into connector.Token, so these two assignments come after
    /// anything the base call did.
    /// </summary>
    protected override void OnApplySettings(RenvaTiaConnector connector)
    {
        base.OnApplySettings(connector);

        connector.Environment = DemoAccount ? 1 : 0;
        connector.Token = AuthToken;
    }
}
