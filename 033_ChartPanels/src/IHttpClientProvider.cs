/*
 * Single factory method that returns an HttpClient.
 */
using System.Net.Http;

public interface IHttpClientProvider
{
	HttpClient CreateHttpClient();
}
