using OBVENO.Indicators;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class FilteredCandlePartsSource : TreeNodeViewModel3
    {
        private readonly IIndicatorDataProvider dataProvider;

        protected override IEnumerable<object> GetChildItems()
        {
            // Leaves out parts whose series type is the enum's default value; all others are
            // listed.
            return this.dataProvider.CandlesDataSeries.Where<CandlePartSeries>(d => d.Type != default(BaseDataSeries<Decimal>.DataSeriesType));
        }
    }
