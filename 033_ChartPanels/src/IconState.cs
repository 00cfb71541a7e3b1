/// <summary>
/// The kind of a notice or a state shown by an icon: the notification source (news, system, RSS)
/// and the trade side icons that StateIconConverter maps.
/// </summary>
internal enum IconState
{
    News,
    System,
    Rss,
    Buy,
    Sell,
    Off
}
