using OBVENO.Indicators;
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Localization;

internal sealed class FilteredCandlePartsSource : TreeNodeViewModel3
    {
        private readonly IIndicatorDataProvider dataProvider;

        /// <summary>
        /// The candle parts of the provider, shown expanded when the current series is one of them.
        /// </summary>
        public FilteredCandlePartsSource(IndicatorSelectionViewModel selection, IIndicatorDataProvider dataProvider, IDataSeries dataSeries)
        {
            this.dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
            Name = Strings.Candles;
            IsExpanded = dataSeries is CandlePartSeries;
        }

        protected override IEnumerable<object> GetChildItems()
        {
            // Leaves out parts whose series type is the enum's default value; all others are
            // listed.
            return this.dataProvider.CandlesDataSeries.Where<CandlePartSeries>(d => d.Type != default(DataSeriesType));
        }
    }
