/// <summary>
/// The kind of REST endpoint a request targets, which selects its path prefix and host.
/// </summary>
internal enum ChannelDescriptor
{
    None,
    Post,
    Authenticated,
    V1,
    V2,
}
