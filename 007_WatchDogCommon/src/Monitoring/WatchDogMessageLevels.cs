namespace WatchDog.Common.Monitoring
{
    /// <summary>
    /// Severity of a WatchDogMessage; the same levels, in the same order, as MessageValue's.
    /// </summary>
    public enum WatchDogMessageLevels
    {
        Debug = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        Fatal = 4,
    }
}
