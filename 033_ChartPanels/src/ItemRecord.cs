/*
 * JSON-mapped record with id, title, culture, optional hidden flag and content items; Items
 * defaults to an empty array, not null.
 */
using System;
using Newtonsoft.Json;

internal sealed record ItemRecord
{
    [JsonProperty("Id")]
    public int Id { get; set; }

    [JsonProperty("Title")]
    public string Title { get; set; }

    [JsonProperty("Culture")]
    public string Culture { get; set; }

    [JsonProperty("Items")]
    public ContentItem[] Items { get; set; } = Array.Empty<ContentItem>();

    [JsonProperty("IsHidden")]
    public bool? IsHidden { get; set; }
}
