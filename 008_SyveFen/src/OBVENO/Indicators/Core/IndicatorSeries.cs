using System;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A series of another indicator, by its position in that indicator's DataSeries; another
    /// indicator may take it as its source.
    /// </summary>
    public sealed class IndicatorSeries : IDataSeries
    {
        public IndicatorSeries(Indicator indicator, int seriesId)
        {
            Indicator = indicator ?? throw new ArgumentNullException(nameof(indicator));
            SeriesId = seriesId;
            Name = indicator.DataSeries[seriesId].Name;
        }

        public Indicator Indicator { get; }

        public int SeriesId { get; }

        public string Name { get; set; }

        public DataSeriesType Type => DataSeriesType.Indicator;

        public bool IsHidden { get; set; }

        public bool DrawAbovePrice { get; set; }

        public bool IgnoredByAlerts { get; set; }

        public int Count => Indicator.DataSeries[SeriesId].Count;

        public decimal this[int bar]
        {
            get => Indicator.DataSeries[SeriesId][bar];
            set => Indicator.DataSeries[SeriesId][bar] = value;
        }

        public void Clear() => Indicator.DataSeries[SeriesId].Clear();
    }
}
