/*
 * Declares the contracts and value sets used to record usage statistics: a service that sends
 * named events with optional properties and holds user properties, order actions with lowercase
 * serialized names, where a user action came from and what kind it was, and a store that supplies
 * app, account and session values.
 */
namespace BRARIVIA.SystemStatistics.Amplitude
{
    public interface IAmplitudeService
    {
        /// <summary>
        /// Only a getter is declared, so callers can change the entries but cannot replace the
        /// dictionary itself.
        /// </summary>
        System.Collections.Generic.Dictionary<string, string> UserProperties { get; }
        /// <summary>
        /// Event properties default to null, so an event can be sent with its type alone.
        /// </summary>
        System.Threading.Tasks.Task SendAsync(string eventType, object eventProperties = null);
    }
}
namespace BRARIVIA.SystemStatistics.Amplitude
{
    public enum OrderActions : int
    {
        /// <summary>
        /// Serializers that honour EnumMember write "created" rather than the member name.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value="created")]
        Created = 0,
        [System.Runtime.Serialization.EnumMember(Value="executed")]
        Executed = 1,
    }
}
namespace BRARIVIA.SystemStatistics.Models
{
    public enum UserActionSources : int
    {
        Platform = 0,
        Connectors = 1,
        Chart = 2,
        SmartDOM = 3,
        SmartTape = 4,
        AllPrices = 5,
        BidAskTape = 6,
        Indicators = 7,
        Strategies = 8,
    }
}
namespace BRARIVIA.SystemStatistics.Models
{
    public enum UserActionTypes : int
    {
        Open = 0,
        Close = 1,
        OpenDialog = 2,
        ExecuteCommand = 3,
        Hide = 4,
        Show = 5,
        Load = 6,
        UseVersionBranch = 7,
        Default = 8,
        Change = 9,
        Update = 10,
        Start = 11,
    }
}
namespace BRARIVIA.SystemStatistics
{
    public interface ISystemStatisticSessionStore
    {
        string GetAppVersion();
        string GetAccountType();
        /// <summary>
        /// Nullable, so a store can report expiry as unknown instead of true or false.
        /// </summary>
        System.Nullable<bool> GetAccountIsExpired();
        string GetConnectionToken();
        string GetInstanceId();
        string GetSessionToken();
        string GetUserToken();
    }
}
