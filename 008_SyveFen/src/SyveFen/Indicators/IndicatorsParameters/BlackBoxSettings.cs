/*
 * Holds the user-editable parameters of one indicator: a numeric filter with an auto flag, buy and
 * sell colours, and alert options. The public properties carry Display attributes that take their
 * names and groups from the Strings resources. Every setter except the three alert ones calls
 * CreateEvent after it stores its value. Colours are kept as System.Drawing.Color and are
 * converted with To() each time a System.Windows.Media.Color property is read or written.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using SyveFen.Chartingg;
using SyveFen.Indicators.other;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;

namespace SyveFen.Indicators.IndicatorsParameters;

[HelpLink("https://support.example/knowledge-bases/2/articles/341-rtindicator")]
public class BlackBoxSettings : IndicatorSettings
{
    /// <summary>
    /// These four fields are public, so code that writes them directly skips the 0.01 floor in
    /// Filter and does not call CreateEvent.
    /// </summary>
    public bool autofilter = true;
    public Color BuyColor = Color.Green;
    public double filter = 0.01;
    public Color SellColor = Color.Red;
    private bool useAlerts;
    private string alertFile = "signal.wav";
    private Color alertBGColor = Color.Black;

    public BlackBoxSettings()
    {
    }

    [Display(ResourceType = typeof(Strings), Name = "Filter", GroupName = "Parameters")]
    public double Filter
    {
        get
        {
            return filter;
        }
        set
        {
            // Raises anything below 0.01 to 0.01: 0.005, 0 and -3 are all stored as 0.01, while
            // 0.25 is kept.
            filter = Math.Max(0.01, value);
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "AutoFilter", GroupName = "Parameters")]
    public bool AutoFilter
    {
        get
        {
            return autofilter;
        }
        set
        {
            autofilter = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "BuyColor", GroupName = "Colors")]
    public System.Windows.Media.Color buycolor
    {
        get
        {
            return BuyColor.To();
        }
        set
        {
            BuyColor = value.To();
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "SellColor", GroupName = "Colors")]
    public System.Windows.Media.Color sellcolor
    {
        get
        {
            return SellColor.To();
        }
        set
        {
            SellColor = value.To();
            CreateEvent();
        }
    }

    /// <summary>
    /// Returns a new Panel with its default settings, unlike the overlay panel that
    /// ClusterPatternsSettings builds.
    /// </summary>
    public override Panel GetPanel(IChartCore chartBox)
    {
        return new Panel();
    }

    public override string ToString()
    {
        return "Advanced Time & Sales";
    }

    [Display(ResourceType = typeof(Strings), Name = "UseAlerts", GroupName = "Alerts")]
    public bool UseAlerts
    {
        get
        {
            return useAlerts;
        }
        // Unlike the other setters, the alert setters store the value without calling CreateEvent.
        set
        {
            useAlerts = value;
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "AlertFile", GroupName = "Alerts")]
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

    [Display(ResourceType = typeof(Strings), Name = "BackGround", GroupName = "Alerts")]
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
}
