using System;
using System.Net.Http;
using BRARIVIA.Core.Server;

/// <summary>
/// Провайдер HTTP клиентов с поддержкой API аккаунта OBVENO
/// </summary>
public sealed class HttpClientProvider : IHttpClientProvider
{
    /// <summary>
    /// Провайдер информации об аккаунте
    /// </summary>
    private readonly IAccountInfoProvider accountInfoProvider;

    /// <summary>
    /// Конструктор с параметрами
    /// </summary>
    public HttpClientProvider(IAccountInfoProvider accountInfoProvider)
    {
        if (accountInfoProvider == null)
            throw new ArgumentNullException(nameof(accountInfoProvider));

        this.accountInfoProvider = accountInfoProvider;
    }
        
    /// <summary>
    /// Создание HTTP клиента с настроенным заголовком API-ключа
    /// </summary>
    public HttpClient CreateHttpClient()
    {
        // Each call builds a new client, so a change in the account's base URL or API key takes
        // effect on the next call.
        var baseUrl = AccountInfoExtensions.GetBaseUrl(accountInfoProvider);
        // The caller owns the returned client and is responsible for disposing it.
        return new HttpClient()
        {
            BaseAddress = new Uri(baseUrl),
            DefaultRequestHeaders =
            {
                { HeaderName.ApiKey, accountInfoProvider.ApiKey }
            }
        };
    }
}
