/*
 * Static extension helpers for the Plaza2 code that turn decimals and dates into fixed string
 * keys, cut account suffixes, test scheme types, write per-stream field listings to disk, clear
 * order state, clamp expiry dates, create directories and filter securities. The methods are
 * independent and share no state.
 */
namespace BRARIVIA.Plaza2;

using System.Globalization;
using System.Text;

using OBVENO.DataFeedsCore;

using BRARIVIA.Plaza2.Schemas;

using Utils.Common;
using Utils.Common.Collections;

internal static class TradingExtensions
{
    /// <summary>
    /// G29 prints the shortest exact form with no trailing zeros, so 12.50m becomes "12.5", which
    /// is padded to "000000000000012.5"; a string already 16 characters or longer is left as is.
    /// </summary>
    public static string ToPaddedDecimal(this decimal value) => value.ToString("G29", CultureInfo.InvariantCulture).PadLeft(16, '0');

    public static string ToDateKey(this DateTime value) => value.ToString("yyyyMMdd");

    /// <summary>
    /// Takes the last three characters, so an AccountID shorter than three characters throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static string GetAccountSuffix(this Portfolio portfolio) => portfolio.AccountID[^3..];

    public static bool IsNonAggregate(this Scheme scheme)
    {
        var type = scheme.Type;

        return type is SchemeType.McxAggr or SchemeType.McxCcAggr or SchemeType.FutAggr5 or SchemeType.FutAggr20 or SchemeType.FutAggr50;
    }

    /// <summary>
    /// Writes one file per distinct Stream, named by its SchemeFileName and overwriting any
    /// existing file. Each file has a header of table names, then one block per scheme listing its
    /// fields as "Name;PlazaType".
    /// </summary>
    public static void ExportSchemaDocs(this IEnumerable<Scheme> schemes, string fileFolder)
    {
        foreach (var grouping in schemes.GroupBy(x => x.Stream))
        {
            var stream = grouping.Key;
            var array = grouping.ToArray();

            var builder = new StringBuilder();
            builder.AppendLine("SchemeName: {0}", stream.SchemeName);
            foreach (var scheme in array)
            {
                builder.AppendLine("TableName: {0}", scheme.TableName);
            }

            foreach (var scheme in array)
            {
                builder.AppendLine();
                builder.AppendLine("SchemeFullName: {0}" + Environment.NewLine + "    TableName: {1}", scheme.SchemeName, scheme.TableName);
                
                foreach (var field in scheme)
                {
                    builder.AppendLine("{0};{1}", field.Name, field.PlazaType);
                }
            }

            var directory = Path.Combine(fileFolder, "SchemeFields");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(Path.Combine(directory, stream.SchemeFileName), builder.ToString());
        }
    }

    public static void ResetOrder(this Order order)
    {
        order.ExtId = default;
        // Id is set to an empty string rather than null, while the other fields take their type
        // defaults.
        order.Id = string.Empty;
        order.State = default;
        order.Time = default;
        order.Unfilled = default;
    }

    /// <summary>
    /// If today is the 10th, a date on the 5th becomes today, a date 45 days ahead gives null, and
    /// a date 20 days ahead is returned unchanged.
    /// </summary>
    public static Nullable<DateTime> GetNearExpiry(this Message message, Field field) => message.Get<DateTime>(field) switch
    {
        var date when date < DateTime.Today => DateTime.Today,
        var date when date > DateTime.Today.AddDays(30) => null,
        var date => date
    };

    /// <summary>
    /// The flag is true when the directory already existed and false when this call created it.
    /// </summary>
    public static Tuple<string, bool> EnsureDirectory(this string directory)
    {
        if (Directory.Exists(directory))
        {
            return new Tuple<string, bool>(directory, true);
        }

        Directory.CreateDirectory(directory);
        return new Tuple<string, bool>(directory, false);
    }

    public static IEnumerable<Security> FilterSecurities(this IEnumerable<Security> securities, SecurityFilter filter)
    {
        if (securities == null)
        {
            throw new ArgumentNullException(nameof(securities));
        }

        if (filter == null)
        {
            throw new ArgumentNullException(nameof(filter));
        }

        // Any exchange other than "NYSE" or "CBOT", null included, sets filepathRequired, so the
        // second argument to Filter equals filepathRequired.
        var filepathRequired = filter.Exchange is not "NYSE" and not "CBOT";
        var enableFilepath = !filepathRequired;

        var result = securities.Filter(filter, !enableFilepath, true, true).CastToArray();

        return result;
    }
}
