/*
 * Downloads an RSS or Atom feed from the configured address and turns each item into a
 * Notification. LoadAsync fetches the text with LoadContentAsync and rewrites date stamps found in
 * element text as HTML time markup. It then parses the result as a syndication feed and maps the
 * items, oldest first, using GetUrl for the link and GetMessage for the body. A blank response
 * yields an empty sequence, and a non-success HTTP status throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Http;
using System.ServiceModel.Syndication;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common;

internal sealed class NewsFeedReader : INewsFeed
{
    private readonly NewsFeedSettings _settings;

    public NewsFeedReader(NewsFeedSettings settings)
    {
        if (settings == null)
            throw new ArgumentNullException(nameof(settings));

        _settings = settings;
    }

    #region Implementation of INewsFeed

    public string Source => Settings.Name;

    public NewsFeedSettings Settings => _settings;

    public async Task<IEnumerable<Notification>> LoadAsync()
    {
        string content = await LoadContentAsync(Settings.Url);
        if (content.IsNullOrWhiteSpace())
            return Enumerable.Empty<Notification>();

        // Matches text directly between '>' and '<' shaped like a mail-style date: three-letter
        // day, two-digit day, three-letter month, four-digit year, time and a signed four-digit
        // offset. The lookarounds leave the surrounding tags untouched.
        content = Regex.Replace(content, @"(?<=>)(?<datetime>\w{3}, \d{2} \w{3} \d{4} \d{2}:\d{2}:\d{2} (?:\+|-)\d{4})(?=\<)", match =>
        {
            if (!match.Groups[@"datetime"].Success)
                return match.Value;

            // An unparsable stamp becomes the current UTC time instead of failing the feed.
            // AdjustToUniversal converts a parsed value to UTC, so its offset becomes zero.
            if (!DateTimeOffset.TryParse(match.Groups[@"datetime"].Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var dt))
                dt = DateTimeOffset.UtcNow;

            // The hhmm format prints only the offset's magnitude, so the sign is prepended
            // separately; an offset of minus three hours gives -0300.
            string sign = TimeSpan.Zero > dt.Offset ? @"-" : @"+";
            var off = dt.Offset;

            string textTzOffset = sign + off.ToString(@"hhmm");
            return $"<time datetime=\"{dt.ToString(@"yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture)}\" title=\"GMT {textTzOffset}\">{dt.ToString(@"D", CultureInfo.InvariantCulture)} {dt.ToString(@"t", CultureInfo.InvariantCulture)}</time>";
        }, RegexOptions.IgnoreCase | RegexOptions.Singleline);

        using var tr = new StringReader(content);
        // With a null resolver, DTD declarations are parsed but nothing external they reference is
        // fetched.
        using var reader = XmlReader.Create(tr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null });
        var syndication = SyndicationFeed.Load(reader);

        var news = new LinkedList<Notification>();

        foreach (var it in syndication.Items.OrderBy(i => i.PublishDate))
        {
            var url = GetUrl(it);
            var entity = new Notification
            {
                Id = it.Id?.Trim() ?? url?.ToString() ?? Guid.NewGuid().ToString(@"N"),
                Time = it.PublishDate.LocalDateTime,
                Source = Source
            };
            entity.SetUniqueId(Settings.Id);
            entity.Title = it.Title?.Text?.Trim();
            entity.Message = GetMessage(it.Content, it.Summary);
            entity.SourceType = IconState.Rss;
            entity.Uri = url;
            news.AddLast(entity);
        }

        return news;
    }

    #endregion

    #region Другое

    private Uri? GetUrl(SyndicationItem it)
    {
        var link = it.Links.FirstOrDefault();
        if (link == null)
            return default(Uri);

        return link.GetAbsoluteUri();
    }

    /// <summary>
    /// No content falls back to the summary text. Plain text is trimmed, URL content gives the
    /// address, XML content gives its inner markup with tags included, and any other kind gives an
    /// empty string.
    /// </summary>
    private string? GetMessage(SyndicationContent? content, TextSyndicationContent? summary)
    {
        if (content == null)
            return summary?.Text;

        if (content is TextSyndicationContent tc)
            return tc.Text?.Trim();

        if (content is UrlSyndicationContent uc)
            return uc.Url.ToString();

        if (content is XmlSyndicationContent xc)
            return GetDetails(xc);

        return string.Empty;
    }

    private string GetDetails(XmlSyndicationContent xc)
    {
        using var reader = xc.GetReaderAtContent();

        string details = reader.ReadInnerXml();
        return details;
    }

    private async Task<string?> LoadContentAsync(string url)
    {
        // Each load builds a new client that asks for RSS, Atom or generic XML in UTF-8 and the
        // current culture's language.
        static HttpClient GetHttpClient()
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/rss+xml"));
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/atom+xml"));
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
            client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("Anvil", "1.0"));
            client.DefaultRequestHeaders.AcceptCharset.Add(new StringWithQualityHeaderValue("UTF-8"));
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
            return client;
        }

        using var httpClient = GetHttpClient();
        using var response = await httpClient.GetAsync(url);

        // The body is read before the status is checked, so a failed request throws with the
        // server's response text as its message.
        int statusCode = (int)response.StatusCode;
        using var content = response.Content;
        string contents = await content.ReadAsStringAsync();

        if (statusCode < 200 || statusCode >= 300)
            throw new Exception(contents);

        return contents?.Trim();
    }

    #endregion
}
