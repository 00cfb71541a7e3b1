/*
 * Holds the parameters of a cluster search: the calculation mode, a minimum and a maximum Filter,
 * the look of the drawn objects and alert options. The look covers colour, shape, and fixed or
 * variable size with bounds. Setters store the value and call CreateEvent, except the three alert
 * setters, which only store it. Filter and MaxFilter are hidden from browsing and read or write
 * the Value of the current MinimumFilter and MaximumFilter objects, so they hold no state of their
 * own.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using SyveFen.Indicators.other;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using Filter = OBVENO.Indicators.Filter;
using ObjectType = OBVENO.Indicators.ObjectType;

namespace SyveFen.Indicators.IndicatorsParameters;

[HelpLink("https://support.example/knowledge-bases/2/articles/365-cluster-search")]
public class ClusterSearchSettings : IndicatorSettings
{
    private MiddleClusterType type;
    private OBVENO.Indicators.ObjectType visualType;
    private Color colorr;
    private int size;
    private bool fixedSizes;
    private int maximum;
    private int minimum;
    private Color alertBGColor;
    private Filter minimumFilter;
    private Filter maximumFilter;
    private bool useAlerts;
    private string alertFile;

    /// <summary>
    /// useAlerts and fixedSizes are not assigned here and keep their default of false.
    /// </summary>
    public ClusterSearchSettings()
    {
        type = MiddleClusterType.Volume;
        visualType = ObjectType.Square;
        colorr = Color.Magenta;
        size = 10;
        maximum = 50;
        minimum = 5;
        alertBGColor = Color.Black;
        // Each settings object gets its own pair of Filter instances, both enabled, with values
        // 1000 and 99999. The Filter and MaxFilter wrappers below therefore change only this
        // object's values, unless a shared Filter is assigned through the setters.
        minimumFilter = new Filter
        {
            Value = 1000M,
            Enabled = true
        };
        maximumFilter = new Filter
        {
            Value = 99999M,
            Enabled = true
        };
        alertFile = "signal.wav";
        IsSupportedSpreadCharts = false;
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Calculation1", Name = "CalculationMode", Order = 2)]
    public MiddleClusterType Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Calculation1", Name = "MinValue", Order = 5)]
    public Filter MinimumFilter
    {
        get
        {
            return minimumFilter;
        }
        // Replacing the whole Filter object also changes what the Filter wrapper property reads
        // and writes, because that wrapper goes through MinimumFilter.
        set
        {
            minimumFilter = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Calculation1", Name = "MaxValue", Order = 6, Description = "MaxValueDescription")]
    public Filter MaximumFilter
    {
        get
        {
            return maximumFilter;
        }
        set
        {
            maximumFilter = value;
            CreateEvent();
        }
    }

    /// <summary>
    /// Browsable(false) hides this property from property grids. It is a decimal view of
    /// MinimumFilter.Value, so MinimumFilter must be non-null, or reading and writing throw
    /// NullReferenceException.
    /// </summary>
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "Calculation1", Name = "MinValue", Order = 4)]
    public decimal Filter
    {
        get
        {
            return MinimumFilter.Value;
        }
        set
        {
            // Mutates the existing Filter object in place, so any holder of the same MinimumFilter
            // instance sees the new value.
            MinimumFilter.Value = value;
            CreateEvent();
        }
    }

    /// <summary>
    /// Hidden like Filter, and shares Order 6 with MaximumFilter. It reads and writes
    /// MaximumFilter.Value, so MaximumFilter must be non-null.
    /// </summary>
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "Calculation1", Name = "MaxValue", Order = 6, Description = "MaxValueDescription")]
    public decimal MaxFilter
    {
        get
        {
            return MaximumFilter.Value;
        }
        set
        {
            MaximumFilter.Value = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Visualization3", Name = "Color", Order = 90)]
    public System.Windows.Media.Color Colorr
    {
        get
        {
            return colorr.To();
        }
        set
        {
            colorr = value.To();
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Visualization3", Name = "VisualMode", Order = 95)]
    public OBVENO.Indicators.ObjectType VisualType
    {
        get
        {
            return visualType;
        }
        set
        {
            visualType = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Visualization3", Name = "FixedSizes", Order = 115)]
    public bool FixedSizes
    {
        get
        {
            return fixedSizes;
        }
        set
        {
            fixedSizes = value;
            CreateEvent();
        }
    }

    /// <summary>
    /// Size, MinSize and MaxSize are stored without range checks and without comparison against
    /// each other. The defaults are 10, 5 and 50.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "Visualization3", Name = "Size", Order = 120)]
    public int Size
    {
        get
        {
            return size;
        }
        set
        {
            size = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Visualization3", Name = "MinimumSize", Order = 125)]
    public int MinSize
    {
        get
        {
            return minimum;
        }
        set
        {
            minimum = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Visualization3", Name = "MaximumSize", Order = 130)]
    public int MaxSize
    {
        get
        {
            return maximum;
        }
        set
        {
            maximum = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Alerts4", Name = "UseAlerts", Order = 140)]
    public bool UseAlerts
    {
        get
        {
            return useAlerts;
        }
        // Alert setters do not call CreateEvent, so changing only alert options does not go
        // through that path.
        set
        {
            useAlerts = value;
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Alerts4", Name = "AlertFile", Order = 150)]
    public string AlertFile
    {
        get
        {
            return alertFile;
        }
        set
        {
            alertFile = value;
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Alerts4", Name = "BackGround", Order = 155)]
    public System.Windows.Media.Color AlertBGColor
    {
        get
        {
            return alertBGColor.To();
        }
        set
        {
            alertBGColor = value.To();
        }
    }

    /// <summary>
    /// Returns a fixed label and does not describe the current values.
    /// </summary>
    public override string ToString()
    {
        return "Style";
    }
}
