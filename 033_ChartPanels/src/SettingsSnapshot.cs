/// <summary>
/// Keeps a name array, a name-to-flag dictionary and an order spec collection by reference through
/// get and set pairs. Nothing is validated, and each getter returns null until its setter has been
/// called.
/// </summary>
public sealed class SettingsSnapshot
{
    private string[] _names;
    private System.Collections.Generic.Dictionary<string, bool> _flags;
    private OrderSpecCollection _settings;

    public string[] GetNames() { return _names; }

    public void SetNames(string[] names) => _names = names;

    public System.Collections.Generic.Dictionary<string, bool> GetFlags() { return _flags; }

    public void SetFlags(System.Collections.Generic.Dictionary<string, bool> flags) => _flags = flags;

    public OrderSpecCollection GetSettings() { return _settings; }

    public void SetSettings(OrderSpecCollection settings) => _settings = settings;
}
