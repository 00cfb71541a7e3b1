/*
 * Describes a sortable grid column tied to an InstrumentColumn value, whose enum name becomes the
 * base column identifier. It adds a sort direction (null means unsorted) and a sort index that
 * starts at -1. These values round-trip through WatchlistColumnSettings: CreateSettings writes
 * them before the base fills the rest, and ApplySettings reads them back only from that settings
 * type.
 */
namespace ChartPanels;

using System;
using System.ComponentModel;
using BRARIVIA.Platform.Settings.Common;
using Utils.Xaml.ExtendedListView;

/// <summary>
/// Sortable grid column
/// </summary>
internal sealed class SortableColumnItem : GridColumnBase
{
    /// <inheritdoc />
    public SortableColumnItem(InstrumentColumn type)
        : base(type.ToString())
    {
        Type = type;
        // Sorting is switched on only by this constructor; the copy constructor takes whatever the
        // base copies.
        AllowSorting = true;
    }

    /// <inheritdoc />
    public SortableColumnItem(SortableColumnItem clone)
        : base(clone)
    {
        Type = clone.Type;
        SortDirection = clone.SortDirection;
    }

    /// <summary>
    /// Column type
    /// </summary>
    public new InstrumentColumn Type { get; }

    /// <summary>Specifies a column's sort order.</summary><value>An enumeration that specifies whether there is no sort order, an ascending order, or a descending order.</value>
    public ListSortDirection? SortDirection
    {
        get => _sortDirection;
        set => SetField(ref _sortDirection, value);
    }

    /// <summary>Column sort index </summary>
    public int SortIndex
    {
        get => _sortIndex;
        set => SetField(ref _sortIndex, value);
    }

    /// <inheritdoc />
    public override void ApplySettings(ListViewColumnSettings src)
    {
        base.ApplySettings(src);

        // Any other settings type applies only the base values and leaves the current sort state
        // unchanged.
        if (src is not WatchlistColumnSettings settings)
            return;

        SortDirection = settings.SortDirection;
        SortIndex = settings.SortIndex;
    }

    /// <inheritdoc />
    public override ListViewColumnSettings CreateSettings()
    {
        var clone = new WatchlistColumnSettings
                    {
                        SortDirection = SortDirection,
                        SortIndex = SortIndex
                    };
        FillSettings(clone);
        return clone;
    }

    /// <inheritdoc />
    protected override GridColumnBase CreateEmpty()
    {
        // The backing fields are set directly, so copying the sort state skips the SetField calls
        // in the property setters.
        var settings = new SortableColumnItem(Type)
                       {
                           _sortDirection = SortDirection,
                           _sortIndex = SortIndex
                       };
        return settings;
    }

    private ListSortDirection? _sortDirection;
    private int _sortIndex = -1;
}
