/*
 * Holds the user-editable options for the connector, builds a PlazaConnector and copies these
 * options onto it. OnCreateConnector calls PlazaConnector.Init with the data path before it
 * constructs the connector. OnApplySettings then maps each property onto that connector, choosing
 * which password to send and which order-book aggregation scheme to use. The ICustomTypeDescriptor
 * implementation hides properties that do not apply under the current UseInternalRouter and
 * UseOrderLog values. The setters of those two properties raise PropertiesChanged, so listeners
 * can read the property list again, since its contents depend on them.
 */
namespace BRARIVIA.Plaza2;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Security;

using OBVENO.DataFeedsCore;

using BRARIVIA.Attributes;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using BRARIVIA.Plaza2.Schemas;

using Newtonsoft.Json;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Network;

[DisplayName("Plaza2")]
[Logo("Plaza2Logo.png")]
[Category("Russian market")]
[HelpLink("https://support.connector-docs.example/knowledge-bases/2/articles/350-podklyuchenie-plaza-ii")]
public class PlazaConnectorSettings : BaseConnectorSettings<PlazaConnector>, ICustomTypeDescriptor, INotifyPropertiesChanged
{
    private bool useInternalRouter;
    private bool useOrderLog;
    private string appName;
    private bool useTransactions;
    private MarketDepthAggrSchemes aggrScheme;
    private bool onlySystemTrades;
    private bool useMicex;
    private bool useTestKey;
    private System.Net.EndPoint routerAddress;
    private SecureString localPassword;
    private string login;
    private SecureString password;
    private ServersList servers;

    /// <summary>
    /// Defaults turn on transactions, MICEX, only system trades, the internal router and the trades
    /// snapshot. They turn off the order log and processing trades on subscribe, choose five-level
    /// aggregation, and fill Servers with four entries.
    /// </summary>
    public PlazaConnectorSettings()
    {
        this.AppName = "EN-US";this.UseTransactions = true;this.UseOrderLog = false;this.AggrScheme = MarketDepthAggrSchemes.FutAggr5;this.OnlySystemTrades = true;this.UseMicex = true;this.UseInternalRouter = true;this.ProcessTradesOnSubscribe = false;this.UseTradesSnapshot = true;this.RouterAddress = "EN-US".ToEndPoint();this.Servers = new ServersList { "EN-US", "EN-US", "EN-US", "EN-US" };
    }

    public override ConnectorFeatures Features => ConnectorFeatures.OrderBook | ConnectorFeatures.Trades;

    /// <summary>
    /// Demo mode follows the test key flag; there is no separate setting for it.
    /// </summary>
    public override bool IsDemo => this.UseTestKey;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ApplicationName), GroupName = nameof(Strings.Common), Order = 10)]
    [Required(ErrorMessage = "Not specified.")]
    public string AppName { get => this.appName; set => this.appName = value; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.UseTransations), GroupName = nameof(Strings.Common), Order = 20)]
    public bool UseTransactions { get => this.useTransactions; set => this.useTransactions = value; }

    /// <summary>
    /// The setter raises PropertiesChanged on every assignment, even when the value is unchanged,
    /// because GetProperties hides ProcessTradesOnSubscribe while this is true.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.UseOrderLog), GroupName = nameof(Strings.Common), Order = 30)]
    public bool UseOrderLog
    {
        get => this.useOrderLog;
        set { this.useOrderLog = value; this.PropertiesChanged?.Invoke(); }
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FortsDOMDepth), GroupName = nameof(Strings.Common), Order = 40)]
    public MarketDepthAggrSchemes AggrScheme { get => this.aggrScheme; set => this.aggrScheme = value; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.OnlySystemTrades), GroupName = nameof(Strings.Common), Order = 50)]
    public bool OnlySystemTrades { get => this.onlySystemTrades; set => this.onlySystemTrades = value; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.UseMicexThreads), GroupName = nameof(Strings.Common), Order = 60)]
    public bool UseMicex { get => this.useMicex; set => this.useMicex = value; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.UsetestKey), GroupName = nameof(Strings.Common), Order = 70)]
    public bool UseTestKey { get => this.useTestKey; set => this.useTestKey = value; }

    /// <summary>
    /// Chooses between two groups of properties: the internal-router group (Login, Password,
    /// Servers) and the Router group (RouterAddress, LocalPassword). The setter raises
    /// PropertiesChanged so the visible set can be rebuilt.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.UseInternalRouter), GroupName = nameof(Strings.Common), Order = 80)]
    public bool UseInternalRouter
    {
        get => this.useInternalRouter;
        set { this.useInternalRouter = value; this.PropertiesChanged?.Invoke(); }
    }

    /// <summary>
    /// Browsable(false) hides this from the property grid, but OnApplySettings still copies it to
    /// the connector.
    /// </summary>
    [Browsable(false)]
    public bool ProcessTradesOnSubscribe { get; set; }

    [Browsable(false)]
    public bool UseTradesSnapshot { get; set; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Address), GroupName = nameof(Strings.Router), Order = 100)]
    [Required(ErrorMessage = "Not specified.")]
    public System.Net.EndPoint RouterAddress { get => this.routerAddress; set => this.routerAddress = value; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Password), GroupName = nameof(Strings.Router), Order = 110)]
    public SecureString LocalPassword { get => this.localPassword; set => this.localPassword = value; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Login), GroupName = nameof(Strings.InternalRouter), Order = 150)]
    public string Login { get => this.login; set => this.login = value; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Password), GroupName = nameof(Strings.InternalRouter), Order = 160)]
    public SecureString Password { get => this.password; set => this.password = value; }

    /// <summary>
    /// ObjectCreationHandling.Replace makes Json.NET create a new list on deserialization. Without
    /// it, saved servers would be appended to the four entries the constructor already added.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Servers), GroupName = nameof(Strings.InternalRouter), Order = 170)]
    [JsonProperty(nameof(Servers), ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public ServersList Servers { get => this.servers; set => this.servers = value; }

    public event Action PropertiesChanged;

    /// <summary>
    /// Init runs with the data path before the instance is created. The object initializer turns on
    /// saved revisions for the futures deals scheme and both MCX trade schemes.
    /// </summary>
    protected override IDataFeedConnector OnCreateConnector(string dataPath)
    {
        PlazaConnector.Init(dataPath);

        return
            new PlazaConnector
            {
                SaveRevisions =
                {
                    [SchemeType.FutDeals] = true,
                    [SchemeType.McxCcTrades] = true,
                    [SchemeType.McxTrades] = true
                }
            };
    }

    /// <summary>
    /// RouterAddress and Servers are dereferenced without null checks, so both must be set before
    /// this runs; the constructor supplies defaults for both.
    /// </summary>
    protected override void OnApplySettings(PlazaConnector connector)
    {
        connector.ProcessTradesOnSubscribe = this.ProcessTradesOnSubscribe;
        connector.UseTradesSnapshot = this.UseTradesSnapshot;
        connector.UseRouter = this.UseInternalRouter;
        connector.UseOrderLog = this.UseOrderLog;
        // The local protocol is always turned off, whatever the other settings are.
        connector.UseLocalProtocol = false;
        connector.UseMicex = this.UseMicex;
        connector.UseTransactions = this.UseTransactions;
        connector.UseTestKey = this.UseTestKey;
        connector.OnlySystemTrades = this.OnlySystemTrades;
        connector.AppName = this.AppName;
        connector.Address = this.RouterAddress.GetAddressWithPort();
        connector.ServerAddresses = this.Servers.ToList();
        connector.Login = this.Login;
        // Only one password reaches the connector: Password when the internal router is used,
        // LocalPassword otherwise. This matches the group that GetProperties leaves visible.
        connector.LocalPassword = this.UseInternalRouter
            ? this.Password.ToSimpleString()
            : this.LocalPassword.ToSimpleString();

        // Maps the UI enum onto the scheme type of the same name. A value outside these four cases
        // leaves FutAggrType unchanged.
        switch (this.AggrScheme)
        {
            case MarketDepthAggrSchemes.FutAggrNone: { connector.FutAggrType = SchemeType.FutAggrNone; break; }
            case MarketDepthAggrSchemes.FutAggr5: { connector.FutAggrType = SchemeType.FutAggr5; break; }
            case MarketDepthAggrSchemes.FutAggr20: { connector.FutAggrType = SchemeType.FutAggr20; break; }
            case MarketDepthAggrSchemes.FutAggr50: { connector.FutAggrType = SchemeType.FutAggr50; break; }
        }
    }

    public override string ToString() => $"Plaza {this.AppName} on server {this.RouterAddress}";

    /// <summary>
    /// These members pass noCustomTypeDesc as true, so TypeDescriptor reflects over the type
    /// directly instead of calling back into this implementation and recursing.
    /// </summary>
    AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);

    string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);

    string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);

    TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);

    EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

    PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);

    object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);

    /// <summary>
    /// The attribute filter is ignored; filtered requests get the same list as GetProperties().
    /// </summary>
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) => (this as ICustomTypeDescriptor).GetProperties();

    /// <summary>
    /// Starts from the full reflected property list and removes entries by name. Example: with
    /// UseInternalRouter and UseOrderLog both true, RouterAddress, LocalPassword and
    /// ProcessTradesOnSubscribe are removed, while Login, Password and Servers stay visible.
    /// </summary>
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
        var propertyDescriptors =
            TypeDescriptor.GetProperties(this, true)
                .OfType<PropertyDescriptor>()
                .ToList();

        if (this.UseInternalRouter)
            propertyDescriptors.RemoveWhere(x => x.Name == nameof(this.RouterAddress) || x.Name == nameof(this.LocalPassword));
        else
            propertyDescriptors.RemoveWhere(x => x.Name == nameof(this.Login) || x.Name == nameof(this.Password) || x.Name == nameof(this.Servers));

        if (this.UseOrderLog)
            propertyDescriptors.RemoveWhere(x => x.Name == nameof(this.ProcessTradesOnSubscribe));

        return new PropertyDescriptorCollection(propertyDescriptors.ToArray());
    }

    object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;

    /// <summary>
    /// ToString returns an empty string, so the list shows as blank text wherever it is displayed
    /// through ToString.
    /// </summary>
    public class ServersList : List<string>
    {
        public override string ToString() => string.Empty;
    }
}
