namespace BRARIVIA.Bittrex.Rest.Base;

/// <summary>
/// Version of the REST API a command is sent to; it names the version segment of the path.
/// </summary>
internal enum ApiVersionKind
{
    Version1_1,
    Version2,
}

/// <summary>
/// Section of the REST API a command belongs to; it names the section segment of the path.
/// </summary>
internal enum ApiSection
{
    Public,
    Market,
    Account,
}
