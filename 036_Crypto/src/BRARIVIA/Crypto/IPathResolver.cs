namespace BRARIVIA.Crypto;

/// <summary>
/// Translates instrument codes between the broker's form and the platform's, from a mapping file and its
/// defaults.
/// </summary>
internal interface IPathResolver
{
    void LoadMappings(string filePath, string defaultMappings);

    (string code, string market) Split(string code, string market);

    (string code, string market) Combine(string code, string market);
}
