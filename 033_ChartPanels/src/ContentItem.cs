/*
 * Holds a content entry's title, description, culture, poster URL and URL as nullable strings,
 * each bound by Newtonsoft.Json to a JSON key of the same name.
 */
#nullable enable
using Newtonsoft.Json;

internal sealed record ContentItem
{
    [JsonProperty("Title")]
    public string? Title { get; set; }

    [JsonProperty("Description")]
    public string? Description { get; set; }

    [JsonProperty("Culture")]
    public string? Culture { get; set; }

    [JsonProperty("PosterUrl")]
    public string? PosterUrl { get; set; }

    [JsonProperty("Url")]
    public string? Url { get; set; }
}
