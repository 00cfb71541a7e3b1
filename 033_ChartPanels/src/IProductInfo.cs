/// <summary>
/// The program's name and site, as the host config (HostAppConfig) gives them; dialogs use the name
/// as their title.
/// </summary>
public interface IProductInfo
{
    string? ProgramName { get; }

    string? Url { get; }

    string? GetProductName() => ProgramName;

    string? GetApplicationName() => ProgramName;
}
