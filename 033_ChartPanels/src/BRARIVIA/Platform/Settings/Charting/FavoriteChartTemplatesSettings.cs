/*
 * Stores favourite chart template and snapshot names under Key. The constructor starts both arrays
 * empty rather than null.
 */
namespace BRARIVIA.Platform.Settings.Charting;

internal class FavoriteChartTemplatesSettings
{
    public const string Key = "FavoriteChartTemplate";

    public FavoriteChartTemplatesSettings()
    {
        Templates = System.Array.Empty<string>();

        Snapshots = System.Array.Empty<string>();
    }

    public string[] Templates { get; set; }

    public string[] Snapshots { get; set; }
}
