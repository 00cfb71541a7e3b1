/// <summary>
/// What the program says of itself (HostAppConfig): its name for dialog captions and titles, its
/// web address, and the names its dialogs and paths are built from.
/// </summary>
internal interface IProductInfo
{
	string? ProgramName { get; }

	string? Url { get; }

	string GetProductName();

	string GetApplicationName();

	string __n1508e6bc9c6c7a4237392f83();
}
