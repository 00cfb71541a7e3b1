/*
 * A grid column tied to one TimeAndSalesColumn kind. It adds header brushes whose setters raise
 * change notification through SetProperty. The copy constructor keeps the kind, and CreateEmpty
 * builds a new column of the same kind with the same brushes.
 */
using System.Windows.Media;

namespace ChartPanels;

internal sealed class TimeAndSalesGridColumn : GridColumnBase
{
    private Brush headerBackground;
    private Brush headerForeground;
    private readonly TimeAndSalesColumn type;

    public TimeAndSalesGridColumn(TimeAndSalesGridColumn column)
        : base(column)
    {
        type = column.Type;
    }

    /// <summary>
    /// Without an explicit name, the column is named after the enum member's ToString text.
    /// </summary>
    public TimeAndSalesGridColumn(TimeAndSalesColumn type)
        : base(type.ToString())
    {
        this.type = type;
    }

    public TimeAndSalesGridColumn(TimeAndSalesColumn type, string name)
        : base(name)
    {
        this.type = type;
    }

    public TimeAndSalesColumn Type => type;

    public Brush HeaderBackground
    {
        get => headerBackground;
        set => SetProperty(ref headerBackground, value, EmbeddedStringLoader.Lookup(1805256729));
    }

    public Brush HeaderForeground
    {
        get => headerForeground;
        set => SetProperty(ref headerForeground, value, EmbeddedStringLoader.Lookup(1805256944));
    }

    protected override GridColumnBase CreateEmpty()
    {
        var column = new TimeAndSalesGridColumn(Type);
        // The backing fields are set directly, so the new column raises no change notifications
        // while it is being built.
        column.headerBackground = HeaderBackground;
        column.headerForeground = HeaderForeground;

        return column;
    }
}
