/// <summary>
/// Mutable holder of an optional price, a boolean flag and an untyped tag with paired accessors.
/// </summary>
sealed class OrderDraft
{
    bool _isProcessing;
    object _source;

    public decimal? Price { get; set; }

    public bool GetFlagged() => _isProcessing;
    public void SetFlagged(bool isProcessing) => _isProcessing = isProcessing;

    public object GetTag() => _source;
    public void SetTag(object source) => _source = source;
}
