namespace BRARIVIA.Crypto.Exchanges;

/// <summary>
/// The texts and folder and file names of the MT5 settings' install action (copying the terminal's libraries
/// into each data feed's MetaTrader 5 folder); no file held them.
/// </summary>
internal static class LocalizedStrings
{
    public const string IsAssemblyWasInstalled = "Install the libraries into MetaTrader 5";
    public const string OBVENO = "OBVENO";
    public const string DataFeeds = "DataFeeds";
    public const string bin = "bin";
    public const string MetaTrader5 = "MetaTrader5";
    public const string Integration = "Integration.dll";
    public const string dll = "BRARIVIA.MT5.dll";
    public const string ObvenoMarketDataPathIsNotFound = "Data feeds folder {0}, found: {1}.";
    public const string ObvenoIsNotFound = "The data feeds folder is not found.";
    public const string UpdatingTheExchange = "Updating ";
    public const string TheError = " failed.";
    public const string DataFeedsUpdateError = "Error updating the data feeds.";
    public const string HaventErrors = "The data feeds were not all updated. ";
    public const string TheFollowingDirectories = "These folders failed:";
    public const string CheckExchangeAndDotnetDirectory = "Check the folders and that the terminal is closed.";
    public const string AnErrorOccurredWhileUpdatingTheData = "An error occurred while updating the data.";
    public const string DataFeedsAreUpdated = "The data feeds are updated.";
}
