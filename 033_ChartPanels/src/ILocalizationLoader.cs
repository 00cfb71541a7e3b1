using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Loads the records shown for a culture (education sections and the like).
/// </summary>
internal interface ILocalizationLoader
{
    Task<ItemRecord[]> LoadLocalizationsAsync(CultureInfo culture, CancellationToken cancellation = default);
}
