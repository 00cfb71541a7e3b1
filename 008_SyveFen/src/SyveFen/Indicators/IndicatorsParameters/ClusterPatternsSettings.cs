/*
 * Extends the cluster-search parameters with pattern filters: delta imbalance and delta value,
 * candle direction, bar and price ranges, pip counts from the high and low, a price location,
 * average-trade bounds, a time window and two transparencies. Every setter stores its value and
 * then calls CreateEvent. BarsCount and PriceRange floor at 1 and both transparencies clamp to
 * 0..100, while the rest accept any value. Display Order numbers place these entries between the
 * base class's calculation entries (2-6) and its visualization entries (90-130), and the two
 * nested enums supply the choices for direction and location.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SyveFen.Chartingg;
using SyveFen.Indicators.other;
using BRARIVIA.Localization;

namespace SyveFen.Indicators.IndicatorsParameters;

public class ClusterPatternsSettings : ClusterSearchSettings
{
    /// <summary>
    /// Field initializers run before the ClusterSearchSettings constructor, so these defaults are
    /// already in place when the base constructor body executes.
    /// </summary>
    private decimal deltaFilter;
    private int deltaImbalance;
    private decimal maxAverageTrade;
    private decimal minAverageTrade;
    private bool onlyOneFoundFigure;
    private bool useTimeFilter;
    private TimeSpan timeFrom;
    private TimeSpan timeTo;
    private ClusterPatternsSettings.Location priceLocation = ClusterPatternsSettings.Location.Any;
    private ClusterPatternsSettings.CandleDirection candleDirection = ClusterPatternsSettings.CandleDirection.Any;
    /// <summary>
    /// BarsCount and PriceRange start at 1, the same floor their setters enforce.
    /// </summary>
    private int barsCount = 1;
    private int priceRange = 1;
    private int pipsFromLow = 100000000;
    private int pipsFromHigh = 100000000;
    /// <summary>
    /// Both defaults sit inside the 0..100 range that the transparency setters clamp to.
    /// </summary>
    private int transparency = 70;
    private int selectionTransparency = 20;

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalDeltaFilter11", Name = "DeltaImbalance", Order = 10)]
    public int DeltaImbalance
    {
        get
        {
            return deltaImbalance;
        }
        set
        {
            deltaImbalance = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalDeltaFilter11", Name = "DeltaFilter", Order = 12)]
    public decimal DeltaFilter
    {
        get
        {
            return deltaFilter;
        }
        set
        {
            deltaFilter = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalFilters2", Name = "CandleDirection", Order = 20)]
    public ClusterPatternsSettings.CandleDirection Candledirection
    {
        get
        {
            return candleDirection;
        }
        set
        {
            candleDirection = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalFilters2", Name = "BarsRange", Order = 25)]
    public int BarsCount
    {
        get
        {
            return barsCount;
        }
        set
        {
            // Math.Max(1, value) stores 0 or -4 as 1, and 5 stays 5.
            barsCount = Math.Max(1, value);
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalFilters2", Name = "PriceRange", Order = 30)]
    public int PriceRange
    {
        get
        {
            return priceRange;
        }
        set
        {
            priceRange = Math.Max(1, value);
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalFilters2", Name = "PipsFromHigh", Order = 35)]
    public int PipsFromHigh
    {
        get
        {
            return pipsFromHigh;
        }
        set
        {
            // There are no bounds here: negative or very large pip counts are stored unchanged.
            pipsFromHigh = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalFilters2", Name = "PipsFromLow", Order = 40)]
    public int PipsFromLow
    {
        get
        {
            return pipsFromLow;
        }
        set
        {
            pipsFromLow = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalFilters2", Name = "PriceLocation", Order = 45)]
    public ClusterPatternsSettings.Location PriceLocation
    {
        get
        {
            return priceLocation;
        }
        set
        {
            priceLocation = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalFilters2", Name = "OnlyOneSelectionPerBar", Order = 50)]
    public bool OnlyOneSelectionPerBar
    {
        get
        {
            return onlyOneFoundFigure;
        }
        set
        {
            onlyOneFoundFigure = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalFilters2", Name = "MinimumAverageTrade", Order = 55)]
    public decimal MinAverageTrade
    {
        get
        {
            return minAverageTrade;
        }
        set
        {
            // Each average-trade bound is stored on its own, and the setters do not compare the
            // minimum against the maximum.
            minAverageTrade = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "AdditionalFilters2", Name = "MaximumAverageTrade", Order = 60)]
    public decimal MaxAverageTrade
    {
        get
        {
            return maxAverageTrade;
        }
        set
        {
            maxAverageTrade = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "TimeFiltration", Name = "UseTimeFilter", Order = 70)]
    public bool UseTimeFilter
    {
        get
        {
            return useTimeFilter;
        }
        set
        {
            useTimeFilter = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "TimeFiltration", Name = "TimeFrom", Order = 75)]
    public TimeSpan TimeFrom
    {
        get
        {
            return timeFrom;
        }
        set
        {
            // TimeFrom and TimeTo are stored as given, with no check of their order and no check
            // of UseTimeFilter.
            timeFrom = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "TimeFiltration", Name = "TimeTo", Order = 80)]
    public TimeSpan TimeTo
    {
        get
        {
            return timeTo;
        }
        set
        {
            timeTo = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Visualization3", Name = "VisualObjectsTransparency", Order = 105)]
    public int VisualObjectsTransparency
    {
        get
        {
            return transparency;
        }
        set
        {
            // Clamps to 0..100: Math.Max first lifts negatives to 0, then Math.Min caps the result
            // at 100. So -5 becomes 0, 150 becomes 100 and 70 stays 70.
            transparency = Math.Min(Math.Max(0, value), 100);
            CreateEvent();
        }
    }

    /// <summary>
    /// The property named Transparency holds selectionTransparency, while VisualObjectsTransparency
    /// holds the field named transparency. Keep this pairing in mind when editing either one.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "Visualization3", Name = "ClusterSelectionTransparency", Order = 110)]
    public int Transparency
    {
        get
        {
            return selectionTransparency;
        }
        set
        {
            selectionTransparency = Math.Min(Math.Max(0, value), 100);
            CreateEvent();
        }
    }

    /// <summary>
    /// The base ClusterSearchSettings constructor runs first and already sets
    /// IsSupportedSpreadCharts to false, so this assignment repeats it.
    /// </summary>
    public ClusterPatternsSettings()
    {
        IsSupportedSpreadCharts = false;
    }

    /// <summary>
    /// Returns a Panel with OverlayOnPrice set to true, where BlackBoxSettings returns a default
    /// Panel.
    /// </summary>
    public override Panel GetPanel(IChartCore chartBox)
    {
        return new Panel()
        {
            OverlayOnPrice = true
        };
    }

    /// <summary>
    /// Members take integer values in declaration order: Bearich 0, Bullish 1, Any 2. Inserting or
    /// reordering members changes the number behind each name.
    /// </summary>
    [Serializable]
    public enum CandleDirection
    {
        [Display(ResourceType = typeof(Strings), Name = "Bearich")]
        Bearich,
        [Display(ResourceType = typeof(Strings), Name = "Bullish")]
        Bullish,
        [Display(ResourceType = typeof(Strings), Name = "Any")]
        Any
    }

    /// <summary>
    /// Integer values follow declaration order, from AtHigh 0 to AtHighOrLow 5. Any sits at 2, so
    /// default(Location) is AtHigh, and the priceLocation initializer is what makes Any the
    /// starting choice.
    /// </summary>
    [Serializable]
    public enum Location
    {
        [Display(ResourceType = typeof(Strings), Name = "AtHigh")]
        AtHigh,
        [Display(ResourceType = typeof(Strings), Name = "AtLow")]
        AtLow,
        [Display(ResourceType = typeof(Strings), Name = "Any")]
        Any,
        [Display(ResourceType = typeof(Strings), Name = "UpperWick")]
        UpperWick,
        [Display(ResourceType = typeof(Strings), Name = "LowerWick")]
        LowerWick,
        [Display(ResourceType = typeof(Strings), Name = "AtHighOrLow")]
        AtHighOrLow
    }
}
