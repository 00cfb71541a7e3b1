/*
 * Helpers for settings data: a copy made by round-tripping through the project's serializer, a
 * regex test on setting strings, and a text rewrite that updates old type and namespace strings to
 * the current DataMapping.Strategies namespaces.
 */
using System.Text.RegularExpressions;
using Utils.Common.Serialization;

namespace BRARIVIA.Docking.Extensions;

public static partial class SettingsExtensions
{
    public static TSettings CloneSettings<TSettings>( this TSettings settings )
    {
        // The copy is built only from what Serialize writes and Deserialize reads back as
        // TSettings.
        return settings.Serialize( false ).Deserialize<TSettings>( false );
    }

    public static bool IsValidJson( this string value )
    {
        // RegexOptions.Singleline makes '.' also match newlines, so multi-line text is tested as a
        // whole; a null value throws ArgumentNullException.
        return Regex.IsMatch( value,
                              JsonSettingsSeparatorRegex,
                              RegexOptions.Singleline );
    }

    public static string FixStrategiesNamespaces( this string value )
    {
        // No replacement's output contains any of the search strings, so calling this on text that
        // has already been fixed leaves it unchanged.
        return value.Replace(
                             @"BRARIVIA.ViewDataModel.DataMapping.Strategies,BRARIVIA.Fiscalization",
                             @"BRARIVIA.Fiscalization.ViewDataModel.DataMapping.Strategies,BRARIVIA.Fiscalization" )
                    .Replace(
                             @"BRARIVIA.ViewDataModel.DataMapping.Strategies,BRARIVIA.ReceiptsHelper",
                             @"BRARIVIA.ReceiptsHelper.ViewDataModel.DataMapping.Strategies,BRARIVIA.ReceiptsHelper" )
                    .Replace( @"BRARIVIA.Utilities.ViewDataModel.DataMapping.Strategies,BRARIVIA.Fiscalization",
                              @"BRARIVIA.Fiscalization.ViewDataModel.DataMapping.Strategies,BRARIVIA.Fiscalization" )
                    .Replace( @"BRARIVIA.Utilities.ViewDataModel.DataMapping.Strategies,BRARIVIA.ReceiptsHelper",
                              @"BRARIVIA.ReceiptsHelper.ViewDataModel.DataMapping.Strategies,BRARIVIA.ReceiptsHelper" );
    }
}
