namespace WatchDog.Common.Web
{
    /// <summary>
    /// The data part of a ResponseMessage; Type tells the front end which kind it is.
    /// </summary>
    public interface IMessageData
    {
        MessageDataTypes Type { get; }
    }

    /// <summary>
    /// Written by name (StringEnumConverter), so the names are what the front end reads.
    /// </summary>
    public enum MessageDataTypes
    {
        MetricValue,
        NotificationMessage,
        ServersDescription,
    }

    /// <summary>
    /// A rule's warning level as the front end shows it; the same levels as
    /// RuleValue.RuleWarningLevels.
    /// </summary>
    public enum WarningLevels
    {
        None = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        Critical = 4,
    }
}
