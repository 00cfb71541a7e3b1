/*
 * Calls the v1/user/jwt endpoint on a background task. An OK reply returns a NewYear promotion
 * window for the current UTC year. Any other status, or any exception, yields TemplateQuery.Empty.
 */
using System.Net.Http;
using ChartPanels;
using Utils.Common.Logging;

internal sealed class RemoteStatusFetcher : IAsyncSettingsLoader
{
    private readonly IHttpClientProvider _httpClientProvider;
    public RemoteStatusFetcher(IHttpClientProvider httpClientProvider)
    {
        if (httpClientProvider == null)
            throw new ArgumentNullException(nameof(httpClientProvider));

        _httpClientProvider = httpClientProvider;
    }

    public Task<TemplateQuery> LoadSettingsAsync()
    {
        return Task.Run(LoadSettingsInternal);
    }

    private async Task<TemplateQuery> LoadSettingsInternal()
    {
        try
        {
            using var client = _httpClientProvider.CreateHttpClient();
            // The relative path resolves against the created client's base address, and both the
            // client and the response are disposed on every call.
            using var response = await client.GetAsync("v1/user/jwt");
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var date = DateTime.UtcNow.Year;
                // The window runs from day 19 of month 12 at 09:00 UTC to day 29 at 18:00 UTC of
                // that year, and both ends are converted to local time.
                return new TemplateQuery(PromotionType.NewYear, new DateTime(date, 12, 19, 9, 0, 0, DateTimeKind.Utc).ToLocalTime(),
                    new DateTime(date, 12, 29, 18, 0, 0, DateTimeKind.Utc).ToLocalTime());
            }

            return TemplateQuery.Empty;
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "Jwt resolver in internal client error", ex, true);
            return TemplateQuery.Empty;
        }
    }
}
