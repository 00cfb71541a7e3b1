/// <summary>
/// Lists the two HTTP verbs the client uses: GET and POST.
/// </summary>
internal enum HttpMethod
{
    Get,
    Post,
}
