/*
 * Wraps an InstrumentFeed for display, copying its name into Title once at construction so later
 * name changes are not reflected. It also keeps a Favorite flag whose changes raise notifications
 * through ViewModelBase.SetProperty.
 */
using DevExpress.Mvvm;

sealed class InstrumentViewModel2 : ViewModelBase
{
    private bool favorite;
    private readonly string title;
    private readonly InstrumentFeed instrument;

    public InstrumentViewModel2(InstrumentFeed item)
    {
        // The check must come first because the name is read from the feed right after it.
        if (item is null)
        {
            throw new ArgumentNullException(nameof(item));
        }

        this.instrument = item;
        this.title = item.Name;
    }

    public string Title => this.title;

    public InstrumentFeed Instrument => this.instrument;

    public bool Favorite
    {
        get => this.favorite;
        // The change notification is raised under the Favorite name.
        set => this.SetProperty(ref this.favorite, value, nameof(this.Favorite));
    }
}
