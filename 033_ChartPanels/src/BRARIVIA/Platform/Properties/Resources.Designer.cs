namespace BRARIVIA.Platform.Properties;

using System.CodeDom.Compiler;
using System.Diagnostics;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
public class Resources
{
    private static System.Resources.ResourceManager resourceMan;

    private static System.Globalization.CultureInfo resourceCulture;

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                System.Resources.ResourceManager temp = new System.Resources.ResourceManager("BRARIVIA.Platform.Properties.Resources", typeof(Resources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    public static System.Drawing.Icon PlatformIcon
    {
        get
        {
            object obj = ResourceManager.GetObject("_1382703065_20563", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static byte[] Analysis_of_the_DOM_dynamics__heatmap_
    {
        get
        {
            object obj = ResourceManager.GetObject("Analysis_of_the_DOM_dynamics__heatmap_", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Icon ArrowDown
    {
        get
        {
            object obj = ResourceManager.GetObject("ArrowDown", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static System.Drawing.Icon ArrowUp
    {
        get
        {
            object obj = ResourceManager.GetObject("ArrowUp", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Bars1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Bars1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Clusters1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Clusters1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Drawing_Tools___fibonacci_retracements11
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Drawing_Tools___fibonacci_retracements11", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Drawing_Tools___horizontal_line1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Drawing_Tools___horizontal_line1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Drawing_Tools___market_profile1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Drawing_Tools___market_profile1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Drawing_Tools___rectangle1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Drawing_Tools___rectangle1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Drawing_Tools___trend_line1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Drawing_Tools___trend_line1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Drawing_Tools___triangle1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Drawing_Tools___triangle1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Drawing_Tools___vertical_line1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Drawing_Tools___vertical_line1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Line_Chart1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Line_Chart1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Market_Profile1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Market_Profile1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Market_Profile11
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Market_Profile11", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons___Transparent_Candles11
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons___Transparent_Candles11", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap OBVENO_Icons_Candles1
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_Icons_Candles1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static byte[] OBVENO_sqlite
    {
        get
        {
            object obj = ResourceManager.GetObject("OBVENO_sqlite", resourceCulture);
            return ((byte[])(obj));
        }
    }
    
    public static byte[] AvaliableServers
    {
        get
        {
            object obj = ResourceManager.GetObject("AvaliableServers", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] Bid_Ask_Imbalance
    {
        get
        {
            object obj = ResourceManager.GetObject("Bid_Ask_Imbalance", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] Big_Trades
    {
        get
        {
            object obj = ResourceManager.GetObject("Big_Trades", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap Buy2
    {
        get
        {
            object obj = ResourceManager.GetObject("Buy2", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap Change_instrument
    {
        get
        {
            object obj = ResourceManager.GetObject("Change_instrument", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap Change_workspace
    {
        get
        {
            object obj = ResourceManager.GetObject("Change_workspace", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Icon chart_markers
    {
        get
        {
            object obj = ResourceManager.GetObject("chart_markers", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static byte[] client_alpha
    {
        get
        {
            object obj = ResourceManager.GetObject("client_alpha", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] client_beta
    {
        get
        {
            object obj = ResourceManager.GetObject("client_beta", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] client_latest
    {
        get
        {
            object obj = ResourceManager.GetObject("client_latest", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] client_stable
    {
        get
        {
            object obj = ResourceManager.GetObject("client_stable", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] Cluster_Statistic
    {
        get
        {
            object obj = ResourceManager.GetObject("Cluster_Statistic", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] Compact
    {
        get
        {
            object obj = ResourceManager.GetObject("Compact", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap copy_7527
    {
        get
        {
            object obj = ResourceManager.GetObject("copy_7527", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap copy_chart4
    {
        get
        {
            object obj = ResourceManager.GetObject("copy_chart4", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static byte[] COT_reports
    {
        get
        {
            object obj = ResourceManager.GetObject("COT_reports", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap DbImage
    {
        get
        {
            object obj = ResourceManager.GetObject("db", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static byte[] DefaultChartTemplate
    {
        get
        {
            object obj = ResourceManager.GetObject("DefaultChartTemplate", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] DefaultPositionsTemplate
    {
        get
        {
            object obj = ResourceManager.GetObject("DefaultPositionsTemplate", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] DefaultSmartDOM
    {
        get
        {
            object obj = ResourceManager.GetObject("DefaultSmartDOM", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap deletered_2259
    {
        get
        {
            object obj = ResourceManager.GetObject("deletered_2259", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Icon diamond2
    {
        get
        {
            object obj = ResourceManager.GetObject("diamond2", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static System.Drawing.Icon Dot
    {
        get
        {
            object obj = ResourceManager.GetObject("Dot", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static System.Drawing.Bitmap Drawing
    {
        get
        {
            object obj = ResourceManager.GetObject("Drawing", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap editcopy_8727
    {
        get
        {
            object obj = ResourceManager.GetObject("editcopy_8727", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap ExportCSV
    {
        get
        {
            object obj = ResourceManager.GetObject("ExportCSV", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static byte[] External_chart
    {
        get
        {
            object obj = ResourceManager.GetObject("External_chart", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap Hide_panel
    {
        get
        {
            object obj = ResourceManager.GetObject("Hide_panel", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Icon icon
    {
        get
        {
            object obj = ResourceManager.GetObject("icon", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static System.Drawing.Bitmap Indicators1333
    {
        get
        {
            object obj = ResourceManager.GetObject("Indicators1333", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static byte[] Limit_Tracking
    {
        get
        {
            object obj = ResourceManager.GetObject("Limit_Tracking", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap Link_window
    {
        get
        {
            object obj = ResourceManager.GetObject("Link_window", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static byte[] Market_depth_heatmap
    {
        get
        {
            object obj = ResourceManager.GetObject("Market_depth_heatmap", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap Mode1
    {
        get
        {
            object obj = ResourceManager.GetObject("Mode1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Icon Price_left
    {
        get
        {
            object obj = ResourceManager.GetObject("Price_left", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static System.Drawing.Icon Price_right
    {
        get
        {
            object obj = ResourceManager.GetObject("Price_right", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static byte[] Prop_Dom
    {
        get
        {
            object obj = ResourceManager.GetObject("Prop_Dom", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap Refresh1
    {
        get
        {
            object obj = ResourceManager.GetObject("Refresh1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap Rithmic_OMNE_Grey_Logo
    {
        get
        {
            object obj = ResourceManager.GetObject("Rithmic_OMNE_Grey_Logo", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap Ruler_icon
    {
        get
        {
            object obj = ResourceManager.GetObject("Ruler_icon", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static byte[] Scalping_DOM
    {
        get
        {
            object obj = ResourceManager.GetObject("Scalping_DOM", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] ScalpingDOM_dark_snapshot
    {
        get
        {
            object obj = ResourceManager.GetObject("ScalpingDOM_dark_snapshot", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap Sell2
    {
        get
        {
            object obj = ResourceManager.GetObject("Sell2", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static byte[] Separated_trades
    {
        get
        {
            object obj = ResourceManager.GetObject("Separated_trades", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap settings2
    {
        get
        {
            object obj = ResourceManager.GetObject("settings2", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Bitmap Show_panel
    {
        get
        {
            object obj = ResourceManager.GetObject("Show_panel", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static byte[] SmartDOM_Basic
    {
        get
        {
            object obj = ResourceManager.GetObject("SmartDOM_Basic", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] SmartDOM_Basic_extended
    {
        get
        {
            object obj = ResourceManager.GetObject("SmartDOM_Basic_extended", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] SmartDOM_Dark
    {
        get
        {
            object obj = ResourceManager.GetObject("SmartDOM_Dark", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] SmartDOM_Dark_extended
    {
        get
        {
            object obj = ResourceManager.GetObject("SmartDOM_Dark_extended", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] SMartDOM_Dark_with_notes_
    {
        get
        {
            object obj = ResourceManager.GetObject("SMartDOM_Dark_with_notes_", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] SmartDOM_Gray
    {
        get
        {
            object obj = ResourceManager.GetObject("SmartDOM_Gray", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] SmartDOM_Light
    {
        get
        {
            object obj = ResourceManager.GetObject("SmartDOM_Light", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] SMartDOM_Light_extended
    {
        get
        {
            object obj = ResourceManager.GetObject("SMartDOM_Light_extended", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] SmatDOM_Light_bid_ask
    {
        get
        {
            object obj = ResourceManager.GetObject("SmatDOM_Light_bid_ask", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap special_paste_5262
    {
        get
        {
            object obj = ResourceManager.GetObject("special_paste_5262", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    public static System.Drawing.Icon square
    {
        get
        {
            object obj = ResourceManager.GetObject("square", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static byte[] start_COT_reports
    {
        get
        {
            object obj = ResourceManager.GetObject("start_COT_reports", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] start_footprint1
    {
        get
        {
            object obj = ResourceManager.GetObject("start_footprint1", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] start_footprint2
    {
        get
        {
            object obj = ResourceManager.GetObject("start_footprint2", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] start_calbevan1
    {
        get
        {
            object obj = ResourceManager.GetObject("start_calbevan1", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] start_techanalysis
    {
        get
        {
            object obj = ResourceManager.GetObject("start_techanalysis", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] start_tpo1
    {
        get
        {
            object obj = ResourceManager.GetObject("start_tpo1", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] start_tpo2
    {
        get
        {
            object obj = ResourceManager.GetObject("start_tpo2", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] study
    {
        get
        {
            object obj = ResourceManager.GetObject("study", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap template1
    {
        get
        {
            object obj = ResourceManager.GetObject("template1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    
    public static string TestDescription
    {
        get
        {
            return ResourceManager.GetString("TestDescription", resourceCulture);
        }
    }

    public static System.Drawing.Icon text
    {
        get
        {
            object obj = ResourceManager.GetObject("text", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }

    public static byte[] Tick_Cluster
    {
        get
        {
            object obj = ResourceManager.GetObject("Tick_Cluster", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] TPO_and_Profile
    {
        get
        {
            object obj = ResourceManager.GetObject("TPO_and_Profile", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static byte[] Volume_histograms
    {
        get
        {
            object obj = ResourceManager.GetObject("Volume_histograms", resourceCulture);
            return ((byte[])(obj));
        }
    }

    public static System.Drawing.Bitmap watermark_logo_renvatia
    {
        get
        {
            object obj = ResourceManager.GetObject("watermark_logo_renvatia", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
}
