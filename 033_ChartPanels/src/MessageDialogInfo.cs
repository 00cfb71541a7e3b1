/// <summary>
/// Holds a message box icon, message text and an optional caller-defined tag. All three are set
/// once in the constructor and are only read afterwards; the tag defaults to null.
/// </summary>
internal sealed class MessageDialogInfo
{
    private readonly System.Windows.MessageBoxImage _icon;
    private readonly string _message;
    private readonly object _tag;

    public MessageDialogInfo(System.Windows.MessageBoxImage icon, string message, object tag = null) { _icon = icon; _message = message; _tag = tag; }

    public System.Windows.MessageBoxImage Icon
    {
        get { return _icon; }
    }

    public string Message
    {
        get { return _message; }
    }

    public object Tag { get
    {
        return _tag;
    } }
}
