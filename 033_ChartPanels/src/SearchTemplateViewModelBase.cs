/*
 * Provides a helper that removes matching items from an item collection, and a converter that
 * hides a view when its bound collection is null or empty.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;

internal static class CollectionRemovalExtensions
{
    public static void RemoveMatching<TEntity>(this IItemCollection<TEntity> items, System.Func<TEntity, bool> predicate) where TEntity : class
    {
        // Matches are copied with ToArray before any removal, so the collection is not changed
        // while Items is still being enumerated.
        foreach (var item in items.Items.Where(predicate).ToArray())
            items.RemoveItem(item);
    }
}

internal sealed partial class CollectionToVisibilityConverter : IValueConverter
{
    public object Convert(object value, System.Type type, object parameter, System.Globalization.CultureInfo culture)
    {
        var enumerable = value as System.Collections.IEnumerable;
        // A value that is not enumerable is treated like null and also gives Hidden.
        return enumerable == null || !enumerable.OfType<object>().Any() ? Visibility.Hidden : Visibility.Visible;
    }

    public object ConvertBack(object value, System.Type type, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new System.NotSupportedException();
    }
}
