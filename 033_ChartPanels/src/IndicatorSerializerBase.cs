/*
 * Converts chart indicators to and from nested string envelopes made by an injected ISerializer,
 * so that an indicator, its settings, the styling of its series and its source series can be
 * stored and rebuilt. SerializeIndicator writes an IndicatorInfo holding the indicator's type
 * name, its serialized settings and one type-plus-settings pair per data series; an indicator
 * source is serialized recursively inside it. CreateIndicator2 reverses this: it resolves the type
 * through the subclass's ResolveType, deserializes the settings, copies saved styles onto the
 * series the new indicator already owns, and then reattaches the data provider and the source
 * series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using OBVENO.Indicators;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Serialization;

internal abstract class IndicatorSerializerBase : BaseLoggerSource
{
    /// <summary>
    /// Subclasses map a namespace-qualified type name to a concrete Type; a null result is not
    /// rejected by the indicator check below.
    /// </summary>
    protected abstract Type ResolveType(string id);

    private readonly ISerializer _serializer;

    protected IndicatorSerializerBase(ISerializer serializer)
    {
        if (serializer is null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        _serializer = serializer;
    }

    /// <summary>
    /// Reads only the Type field of a serialized indicator through SimpleIndicatorInfo, so the type
    /// can be found without deserializing settings or series.
    /// </summary>
    public Type ResolveStrategyType(string value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        var type = _serializer.Deserialize<SimpleIndicatorInfo>(value.ToBytes()).Type.GetTypeNameWithNamespace();

        return ResolveType(type);
    }

    /// <summary>
    /// Rebuilds an indicator from a string made by SerializeIndicator; recursion through indicator
    /// sources rebuilds whole chains, each on the same data provider.
    /// </summary>
    protected Indicator CreateIndicator2(string value, IIndicatorDataProvider dataProvider)
    {
        var indicatorInfo = _serializer.Deserialize<IndicatorInfo>(value.ToBytes());
        var type = indicatorInfo.Type.GetTypeNameWithNamespace();
        var objType = ResolveType(type);

        // Rejects a resolved type that does not derive from Indicator before its settings are
        // deserialized.
        if (objType != null && !typeof(Indicator).IsAssignableFrom(objType))
        {
            throw new InvalidOperationException($"Type {objType} is not an indicator");
        }

        var result = (Indicator) _serializer.Deserialize(indicatorInfo.Settings.ToBytes(), objType);

        if (result == null)
        {
            throw new InvalidOperationException($"Unable deserialize type {objType}");
        }

        // Styling is applied only after the settings are deserialized, so saved series colors and
        // line values overwrite whatever defaults the settings produced.
        result.ShowDescription = (indicatorInfo.ShowDescription);
        MapDataSeries(indicatorInfo, result);
        MapLineSeries(indicatorInfo, result);
        // The provider is assigned before the source is chosen, because candle sources are looked
        // up on this provider.
        result.DataProvider = dataProvider;

        switch (indicatorInfo.SourceType)
        {
            // Relies on the enum order: every candle-based source type sorts below Indicator. If
            // the provider has no series of that type, restoring throws.
            case var sourceType when sourceType < DataSeriesType.Indicator:
                result.SourceDataSeries = 
                    dataProvider.CandlesDataSeries.FirstOrDefault(_=>_.Type == indicatorInfo.SourceType)
                    ?? throw new InvalidOperationException($"Unable resolve source series {indicatorInfo.SourceType}");
                break;

            case DataSeriesType.Indicator:
                // An indicator source was stored as a nested serialized string plus a series id,
                // so it is rebuilt recursively and then wrapped.
                result.SourceDataSeries = new IndicatorSeries(CreateIndicator2(indicatorInfo.SourceSeries, dataProvider),
                    indicatorInfo.SourceSeriesId);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        return result;
    }

    /// <summary>
    /// Output nests strings: settings, each data series and any source indicator are serialized to
    /// strings first, and then embedded in the outer envelope.
    /// </summary>
    protected string SerializeIndicator(Indicator indicator)
    {
        var type = indicator.GetType();
        var dataSeries = indicator.DataSeries
            .Select(SerializeDataSeries)
            .ToList();

        var info = new IndicatorInfo
        {
            Type = type.AssemblyQualifiedName,
            Settings = _serializer.Serialize(indicator, type).GetString(),
            SourceType = indicator.SourceDataSeries.Type,
            DataSeries = dataSeries,
            LineSeries = indicator.LineSeries,
            ShowDescription = indicator.ShowDescription
        };

        // SourceSeries and SourceSeriesId are filled only for indicator sources; candle sources
        // are found again by type alone when restoring.
        if (info.SourceType == DataSeriesType.Indicator)
        {
            var source = (IndicatorSeries) indicator.SourceDataSeries;
            info.SourceSeries = SerializeIndicator(source.Indicator);
            info.SourceSeriesId = source.SeriesId;
        }

        return _serializer.Serialize(info).GetString();
    }

    /// <summary>
    /// Matches saved series to the indicator's own series by Name; series with no saved match keep
    /// their defaults, and saved series with no counterpart are ignored.
    /// </summary>
    private void MapDataSeries(IndicatorInfo indicatorInfo, Indicator indicator)
    {
        // ToDictionary throws if two saved data series share a name.
        var dataSeries = indicatorInfo.DataSeries.Select(DeserializeDataSeries)
            .ToDictionary(_=>_.Name);

        foreach (var i in indicator.DataSeries)
        {
            if (!dataSeries.TryGetValue(i.Name, out var value))
            {
                continue;
            }

            // The cast is chosen by the saved series' type, and the live series with the same name
            // is cast to that same class.
            switch (value.Type)
            {
                // Indicator and Value series are both restored as ValueDataSeries.
                case DataSeriesType.Indicator:
                case DataSeriesType.Value:
                {
                    var source = (ValueDataSeries) value;
                    var target = (ValueDataSeries) i;
                    target.Color = source.Color;
                    target.Digits = source.Digits;
                    target.LineDashStyle = source.LineDashStyle;
                    target.ScaleIt = source.ScaleIt;
                    target.ShowCurrentValue = source.ShowCurrentValue;
                    target.ShowZeroValue = source.ShowZeroValue;
                    target.StringFormat = source.StringFormat;
                    target.VisualType = source.VisualType;
                    target.Width = source.Width;
                    break;
                }

                case DataSeriesType.Range:
                {
                    var source = (RangeDataSeries) value;
                    var target = (RangeDataSeries) i;
                    target.RangeColor = source.RangeColor;
                    target.Visible = source.Visible;
                    target.ScaleIt = source.ScaleIt;
                    break;
                }

                case DataSeriesType.PriceSelection:
                {
                    var source = (PriceSelectionDataSeries) value;
                    ((PriceSelectionDataSeries) i).Visible = source.Visible;
                    break;
                }

                case DataSeriesType.PaintBars:
                {
                    var source = (PaintbarsDataSeries) value;
                    var target = (PaintbarsDataSeries) i;
                    target.Visible = source.Visible;
                    target.HideChart = source.HideChart;
                    break;
                }

                case DataSeriesType.Candle:
                {
                    var source = (CandleDataSeries) value;
                    var target = (CandleDataSeries) i;
                    target.UpCandleColor = source.UpCandleColor;
                    target.DownCandleColor = source.DownCandleColor;
                    target.BorderColor = source.BorderColor;
                    target.ShowCurrentValue = source.ShowCurrentValue;
                    target.Visible = source.Visible;
                    target.ScaleIt = source.ScaleIt;
                    target.Mode = source.Mode;
                    break;
                }
            }

            // These two flags are copied for every matched series, including types without a case
            // above.
            i.DrawAbovePrice = value.DrawAbovePrice;
            i.IgnoredByAlerts = value.IgnoredByAlerts;
        }
    }

    /// <summary>
    /// Same name-matching rule as MapDataSeries; the saved LineSeries objects are read directly
    /// because they were stored without a separate settings string.
    /// </summary>
    private static void MapLineSeries(IndicatorInfo indicatorInfo, Indicator indicator)
    {
        // Duplicate line series names in the saved data make ToDictionary throw.
        var lineSeries = indicatorInfo.LineSeries
            .ToDictionary(_=>_.Name);

        foreach (var i in indicator.LineSeries)
        {
            if (!lineSeries.TryGetValue(i.Name, out var value))
            {
                continue;
            }
            
            i.UseScale = value.UseScale;
            i.Color = value.Color;
            i.LineDashStyle = value.LineDashStyle;
            i.Value = value.Value;
            i.Width = value.Width;
            i.Text = value.Text;
        }
    }
    
    /// <summary>
    /// Stores the runtime type's assembly-qualified name so that the matching series class can be
    /// found again on load.
    /// </summary>
    private DataSeriesInfo SerializeDataSeries(IDataSeries source)
    {
        var type = source.GetType();

        return new DataSeriesInfo
        {
            Type = type.AssemblyQualifiedName,
            Settings = _serializer.Serialize(source, type).GetString()
        };
    }

    private IDataSeries DeserializeDataSeries(DataSeriesInfo source)
    {
        // The stored name is passed through GetTypeNameWithoutVersion before lookup; throwOnError
        // is false, so a missing type gives null, which is turned into the explicit error below.
        var type = Type.GetType(source.Type.GetTypeNameWithoutVersion(), false);

        if (type == null)
        {
            throw new InvalidOperationException($"Unable resolve DataSeries {source.Type}");
        }

        if (!typeof(IDataSeries).IsAssignableFrom(type))
        {
            throw new InvalidOperationException($"Type {source.Type} is not a DataSeries");
        }

        return (IDataSeries) _serializer.Deserialize(source.Settings.ToBytes(), type);
    }

    [DataContract]
    private sealed class DataSeriesInfo
    {
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Settings { get; set; }
    }

    /// <summary>
    /// Outer envelope written by SerializeIndicator and read by CreateIndicator2.
    /// </summary>
    [DataContract]
    private sealed class IndicatorInfo
    {
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Settings { get; set; }

        [DataMember]
        public DataSeriesType SourceType { get; set; }

        [DataMember]
        public string SourceSeries { get; set; }

        [DataMember]
        public int SourceSeriesId { get; set; }

        [DataMember]
        public List<DataSeriesInfo> DataSeries { get; set; }

        [DataMember]
        public List<LineSeries> LineSeries { get; set; }

        [DataMember]
        public bool ShowDescription { get; set; }
    }

    /// <summary>
    /// Holds just the Type member, so ResolveStrategyType can read it on its own.
    /// </summary>
    [DataContract]
    private sealed class SimpleIndicatorInfo
    {
        [DataMember]
        public string Type { get; set; }
    }
}
