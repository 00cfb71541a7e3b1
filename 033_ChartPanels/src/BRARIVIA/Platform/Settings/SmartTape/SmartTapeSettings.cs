/*
 * Holds the settings of one tape: contract, connector, refresh interval, filters, colors, alerts,
 * disabled markets, grid layout, columns, a freeze flag and a parent chart id. It implements the
 * contract and linked-chart interfaces. Every property passes straight through to its backing
 * field, so setters do no validation and raise no change notification. Members of reference type
 * start as empty arrays or new instances, so a new object never has null filters, colors, alerts,
 * disabled markets or columns, though nothing stops null being assigned later.
 */
using Newtonsoft.Json;
using BRARIVIA.Core.Models;
using BRARIVIA.Platform.Settings.Charting;
using System;
using Utils.Xaml.ExtendedListView;

namespace BRARIVIA.Platform.Settings.SmartTape;

public class SmartTapeSettings : IContractSettings, ILinkedChartTapeSettings
{
    #region Fields

    private long? _contractId;
    private ContractIdentifier? _contractIdentifier;
    private Guid? _connectorId;
    private string? _connectorName;
    /// <summary>
    /// Defaults to 100 ms; the setter accepts any TimeSpan, including zero or negative values.
    /// </summary>
    private TimeSpan _interval = TimeSpan.FromMilliseconds(100);
    private SmartTapeFiltersSettings _filters = new();
    private string? _gridLayout;
    private SmartTapeColorSettings _colors = new();
    private string[] _disabledMarkets = Array.Empty<string>();
    private SmartTapeAlertSettings _alerts = new();
    private bool _isFreezed;
    private string? _parentChartId;
    private ListViewColumnSettings[] _columns = Array.Empty<ListViewColumnSettings>();
    #endregion

    #region Properties

    public long? ContractId
    {
        get => _contractId;
        set => _contractId = value;
    }

    public ContractIdentifier? ContractIdentifier
    {
        get => _contractIdentifier;
        set => _contractIdentifier = value;
    }

    public Guid? ConnectorId
    {
        get => _connectorId;
        set => _connectorId = value;
    }

    public string? ConnectorName
    {
        get => _connectorName;
        set => _connectorName = value;
    }

    public TimeSpan Interval
    {
        get => _interval;
        set => _interval = value;
    }

    public SmartTapeFiltersSettings FiltersSettings
    {
        get => _filters;
        set => _filters = value;
    }

    public string? GridLayout
    {
        get => _gridLayout;
        set => _gridLayout = value;
    }

    public SmartTapeColorSettings ColorSettings
    {
        get => _colors;
        set => _colors = value;
    }

    public string[] DisabledMarkets
    {
        get => _disabledMarkets;
        set => _disabledMarkets = value;
    }

    public SmartTapeAlertSettings AlertSettings
    {
        get => _alerts;
        set => _alerts = value;
    }

    public bool IsFreezed
    {
        get => _isFreezed;
        set => _isFreezed = value;
    }

    public string? ParentChartId
    {
        get => _parentChartId;
        set => _parentChartId = value;
    }

    /// <summary>
    /// Newtonsoft.Json writes and reads this array without type-name metadata, even when the
    /// serializer settings turn type names on, so columns round-trip as plain
    /// ListViewColumnSettings.
    /// </summary>
    [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
    public ListViewColumnSettings[] Columns
    {
        get => _columns;
        set => _columns = value;
    }

    #endregion
}
