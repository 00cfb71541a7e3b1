/*
 * Helpers for chart time display and first-run setup: static methods pick a time-panel background
 * string, a time-axis format and a bar's open time from chart settings, and an instance copies
 * bundled colour-scheme presets into the user's path tree. The static methods share no state. The
 * instance methods need the PathProvider given to the constructor to find each destination folder.
 */
using SyveFen;
using OBVENO.Types;
using BRARIVIA.Core.Candles;
using Utils.Common.Logging;
using TimeSpan = System.TimeSpan;

public sealed class TimeAndSalesSetup
{
    private readonly Logger logger;
    private readonly PathProvider pathProvider;

    /// <summary>
    /// Only pathProvider is checked for null; logger is stored as given.
    /// </summary>
    internal TimeAndSalesSetup(Logger logger, PathProvider pathProvider)
    {
        if (pathProvider == null)
            throw new ArgumentNullException(nameof(pathProvider));

        this.logger       = logger;
        this.pathProvider = pathProvider;
    }

    /// <summary>
    /// Picks the background by visual type, with each value returned as a string. For None, the
    /// flags are tried in order transparent, grayFilter, darkTheme, so transparent wins when
    /// several are set. Any other enum value falls back to "Transparent".
    /// </summary>
    public static string GetTimePanelBackground(TimeVisualType visualType, bool grayFilter, bool darkTheme, bool transparent)
    {
        return visualType switch
        {
            TimeVisualType.None when transparent => "Transparent",
            TimeVisualType.None when grayFilter  => "GrayFilter",
            TimeVisualType.None when darkTheme   => "#FF010100",
            TimeVisualType.None                  => "#FF020200",
            TimeVisualType.Transparent           => "#FF424242",
            TimeVisualType.Default               => "#FF010100",
            TimeVisualType.Bright                => "#FFF3F3F3",
            TimeVisualType.WhiteFilter           => "#FF020200",
            TimeVisualType.GrayFilter            => "#FF010100",
            _                                    => "Transparent"
        };
    }
    /// <summary>
    /// The format the chart's time axis writes a bar's time in: day and week frames show the
    /// date, other time frames the clock, and bars not built by time the clock to the second.
    /// </summary>
    public static string TimeVisualTypeConverter(TimeVisualType timeFormat, bool daily, bool intraday, bool weekly)
    {
        if (daily || weekly)
            return "dd.MM.yyyy";

        return intraday ? "HH:mm" : "HH:mm:ss";
    }

    /// <summary>
    /// Turns the time frame into a period and lets the instrument's exchange compute the bar open
    /// time for it. Any time frame not listed uses its numeric enum value as minutes, so a value of
    /// 120 would give a 120-minute period.
    /// </summary>
    public static System.DateTime GetOpenTime(InstrumentFeed feed, System.DateTime time, OBVENO.Types.TF timeFrame)
    {
        var period = timeFrame switch
        {
            OBVENO.Types.TF.M1      => TimeSpan.FromMinutes(1),
            OBVENO.Types.TF.M5    => TimeSpan.FromMinutes(5),
            OBVENO.Types.TF.M10     => TimeSpan.FromMinutes(10),
            OBVENO.Types.TF.M15 => TimeSpan.FromMinutes(15),
            OBVENO.Types.TF.M30  => TimeSpan.FromMinutes(30),
            OBVENO.Types.TF.M60        => TimeSpan.FromHours(1),
            OBVENO.Types.TF.Daily         => TimeSpan.FromDays(1),
            OBVENO.Types.TF.H4      => TimeSpan.FromHours(4),
            OBVENO.Types.TF.Weekly        => TimeSpan.FromDays(7),
            _                            => TimeSpan.FromMinutes((int)timeFrame)
        };
        // The contract, instrument and exchange chain is walked on every call.
        return feed.GetContract().Instrument.Exchange.GetCandleOpenTime(time, period);
    }
    
    /// <summary>
    /// Seeds all five standard scheme folders. Each call does nothing if that scheme was already
    /// copied before.
    /// </summary>
    public void CreateColorSchemePresets()
    {
        CreateStandardColorSchemes("Light",       "*.ColorSchemePreset");
        CreateStandardColorSchemes("Dark",        "*.ColorSchemePreset");
        CreateStandardColorSchemes("LightBlue",   "*.ColorSchemePreset");
        CreateStandardColorSchemes("Blue",        "*.ColorSchemePreset");
        CreateStandardColorSchemes("LightPurple", "*.ColorSchemePreset");
    }
    /// <summary>
    /// Copies preset files from a folder named after the scheme, resolved against the current
    /// working directory, into that scheme's root path.
    /// </summary>
    public void CreateStandardColorSchemes(string name, string searchPattern)
    {
        var dst = PlatformPathExtensions.GetNamedRootPath(pathProvider, name);

        // An existing destination is left untouched, so files already in it are never overwritten.
        if (Directory.Exists(dst))
            return;

        var st = new DirectoryInfo(name);
        if (!st.Exists)
            return;

        // The destination is created only after the source is known to exist, so a missing source
        // leaves no empty folder behind.
        Directory.CreateDirectory(dst);

        foreach (var f in st.GetFiles(searchPattern))
        {
            f.CopyTo(System.IO.Path.Combine(dst, System.IO.Path.GetFileName(f.FullName)), true);
        }
    }
}
