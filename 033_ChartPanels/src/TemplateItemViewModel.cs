/*
 * Wraps one feed item for display. Title, descriptions and favorite state live in notifying
 * properties filled from the item's delegates, while the image, orientation and flag properties
 * read straight from the source. Refresh invokes the delegates again so that changed text reaches
 * bound views.
 */
using System;
using DevExpress.Mvvm;
using BRARIVIA.Localization;

internal sealed class TemplateItemViewModel : ViewModelBase
{
    private readonly FeedItemInfo FSource;
    private readonly Lazy<byte[]> FAsyncJob;
    private string FTitle;
    private string FDescription;
    private string FFullDescription;
    private bool isFavorite;

    public TemplateItemViewModel(FeedItemInfo source)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        FSource = source;
        FAsyncJob = new Lazy<byte[]>(source.GetImageData());
        // Title and FullDescription are optional delegates, and a missing one leaves the text
        // null.
        FTitle = source.Title?.Invoke();
        FDescription = GetDescription(source);
        FFullDescription = source.FullDescription?.Invoke();
    }

    public string Title
    {
        get => FTitle;
        set => SetValue(ref FTitle, value, nameof(Title));
    }

    public string Description
    {
        get => FDescription;
        set => SetValue(ref FDescription, value, nameof(Description));
    }

    public string FullDescription
    {
        get => FFullDescription;
        set => SetValue(ref FFullDescription, value, nameof(FullDescription));
    }

    public bool IsFavorite
    {
        get => isFavorite;
        set => SetValue(ref isFavorite, value, nameof(IsFavorite));
    }

    public string ImageUrl => FSource.ImageUrl;

    public string FullImageUrl => FSource.GetCredit();

    public bool HasFullImageUrl => FSource.GetIsPremium();

    public bool AllowFavorite => FSource.AllowFavorite;

    public byte[] TemplateData => FAsyncJob.Value;

    public TemplateOrientation Orientation => FSource.Orientation;

    public bool IsSnapshot => FSource.GetIsVisible();

    public void Refresh()
    {
        Title = FSource.Title?.Invoke();
        Description = GetDescription(FSource);
        FullDescription = FSource.FullDescription?.Invoke();
    }
    
    /// <summary>
    /// Locked items get Strings.More appended after an HTML line break. Unlocked items return the
    /// plain description, which may be null.
    /// </summary>
    private string GetDescription(FeedItemInfo source)
    {
        var result = source.Description?.Invoke();

        if (!source.GetIsLocked())
            return result;

        return result + "<br>" + Strings.More + "</a>";
    }
}
