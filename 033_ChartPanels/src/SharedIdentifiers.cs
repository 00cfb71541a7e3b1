/// <summary>
/// The services a panel's view names for its view model, looked up by these members' names.
/// </summary>
internal static class SharedIdentifiers
{
    public const string PortfolioViewService = nameof(PortfolioViewService);

    public const string MessageBoxService = nameof(MessageBoxService);
}
