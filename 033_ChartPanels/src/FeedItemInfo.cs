/*
 * Mutable holder for one feed item's display data: text and image bytes are kept as delegates and
 * produced only when called, while credit, URL, flags and orientation are plain stored values.
 */
using System;

[Level(1)]
[ByteValues(0)]
internal sealed class FeedItemInfo
{
    private Func<byte[]> _imageData;
    private string _credit;
    private bool _isPremium;
    private bool _isLocked;
    private bool _isVisible;

    public Func<string> Title { get; set; }
    public Func<string> Description { get; set; }

    /// <summary>
    /// Returns the delegate itself, not the bytes; it is null until SetImageData assigns one.
    /// </summary>
    public Func<byte[]> GetImageData() => _imageData;
    public void SetImageData(Func<byte[]> value) => _imageData = value;

    public string ImageUrl { get; set; }

    public string GetCredit() => _credit;
    public void SetCredit(string value) => _credit = value;

    public bool GetIsPremium() => _isPremium;
    public void SetIsPremium(bool value) => _isPremium = value;

    public bool GetIsLocked() => _isLocked;
    public void SetIsLocked(bool value) => _isLocked = value;

    public Func<string> FullDescription { get; set; }
    public bool AllowFavorite { get; set; }
    public TemplateOrientation Orientation { get; set; }

    public bool GetIsVisible() => _isVisible;
    public void SetIsVisible(bool value) => _isVisible = value;
}
