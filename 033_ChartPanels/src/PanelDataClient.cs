/*
 * Fetches promotional product data for the current account from its server as JSON and can replace
 * each product picture path with a locally downloaded copy. LoadUpdateInfoAsync runs the work on
 * the thread pool. It builds a fresh HttpClient from the account's base URL, sends a relative
 * request carrying the escaped API key and the current UI culture, and deserializes the body into
 * a ProductLicense. Any failure along the way is logged and turned into a null result rather than
 * thrown to the caller.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BRARIVIA.Core.Server;
using Utils.Common;
using Utils.Common.Logging;

internal sealed class PanelDataClient : IUpdateChecker
{
	/// <summary>
	/// Source of the base URL and API key; it is read on every load, so account changes take effect
	/// on the next call.
	/// </summary>
	private readonly IAccountInfoProvider _accountInfoProvider;

	public PanelDataClient(IAccountInfoProvider accountInfoProvider)
	{
		if (accountInfoProvider == null)
		{
			throw new ArgumentNullException("accountInfoProvider");
		}
		_accountInfoProvider = accountInfoProvider;
	}

	private string Localize(string url, string cultureName)
	{
		return Regex.Replace(url, Regex.Escape("{culture}"), (Match m) => new StringBuilder("{culture}").AppendLine().AppendFormat("|{0}|", cultureName).AppendLine().ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
	}

	/// <summary>
	/// Each call builds a new client that the caller must dispose. GetBaseUrl must return an
	/// absolute URI or the Uri constructor throws; relative request paths resolve against it.
	/// </summary>
	private HttpClient GetClient()
	{
		string value = _accountInfoProvider.GetBaseUrl();
		HttpClient httpClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true });
		httpClient.BaseAddress = new Uri(value);
		httpClient.DefaultRequestHeaders.AcceptCharset.TryParseAdd("UTF-8");
		httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json")
		{
			CharSet = Encoding.UTF8.WebName
		});
		return httpClient;
	}

	/// <summary>
	/// The url is resolved against the client's base address. FileMode.Create overwrites the empty
	/// file that GetTempFileName creates. The returned temp file is never deleted here, so the
	/// caller owns it.
	/// </summary>
	private async Task<string> DownloadImageAsync(HttpClient client, string url)
	{
		using Stream stream = await client.GetStreamAsync(url);
		string text = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
		using FileStream destination = new FileStream(text, FileMode.Create, FileAccess.Write);
		await stream.CopyToAsync(destination);
		return text;
	}

	private ProductLicense GetDesignError()
	{
		return new ProductLicense
		{
			IsRenew = false,
			IsUpgradable = false,
			ProductPlans = new ProductInfo[5]
			{
				new ProductInfo
				{
					PublicTitle = "SVS - Session Volume Strength(Early Access)",
					Id = 1,
					CanBuy = true,
					PicPath = "/BRARIVIA.Assets.Core;component/Icons/SVS_Header.png",
					FinalPrice = 69.0,
					ProductPublicTitle = "support@calbevans.com",
					PromoDescription = "support@calbevans.com"
				},
				new ProductInfo
				{
					PublicTitle = "Cluster Candle Patterns. (Early Access)",
					Id = 2,
					CanBuy = true,
					PicPath = "/BRARIVIA.Assets.Core;component/Icons/SVS_Header.png",
					FinalPrice = 69.0,
					ProductPublicTitle = "support@calbevans.com",
					PromoDescription = "support@calbevans.com"
				},
				new ProductInfo
				{
					PublicTitle = "Live Trading Updates and Space Wars! (Early Access)",
					Id = 3,
					CanBuy = true,
					PicPath = "/BRARIVIA.Assets.Core;component/Icons/SVS_Header.png",
					FinalPrice = 69.0,
					ProductPublicTitle = "support@calbevans.com",
					PromoDescription = "support@calbevans.com"
				},
				new ProductInfo
				{
					PublicTitle = "Delta Protection Trailing (Early Access)",
					Id = 4,
					CanBuy = true,
					PicPath = "/BRARIVIA.Assets.Core;component/Icons/SVS_Header.png",
					FinalPrice = 69.0,
					ProductPublicTitle = "support@calbevans.com",
					PromoDescription = "support@calbevans.com"
				},
				new ProductInfo
				{
					PublicTitle = "Ultimate Delta Divergence Strength Indicator (Early Access)",
					Id = 5,
					CanBuy = true,
					PicPath = "/BRARIVIA.Assets.Core;component/Icons/SVS_Header.png",
					FinalPrice = 69.0,
					ProductPublicTitle = "support@calbevans.com",
					PromoDescription = "support@calbevans.com"
				}
			}
		};
	}

	/// <summary>
	/// A null result means either a failure or a JSON body of "null", so callers cannot tell the
	/// two apart.
	/// </summary>
	public Task<ProductLicense> LoadUpdateInfoAsync(bool downloadImages)
	{
		return Task.Run(async delegate
		{
			try
			{
				using HttpClient client = GetClient();
				// The key is URI-escaped so characters such as & or = cannot break the query
				// string. The culture name, for example en-US, is inserted unescaped.
				Uri requestUri = new Uri("api/features/Promo/api/News?activationKey={0}&culture={1}".Put(Uri.EscapeDataString(_accountInfoProvider.ApiKey), CultureInfo.CurrentUICulture.Name), UriKind.Relative);
				using HttpResponseMessage httpResponseMessage = await client.GetAsync(requestUri);
				// The body is read before the status check so a server error text becomes the
				// exception message, which the catch below logs.
				string text = await httpResponseMessage.Content.ReadAsStringAsync();
				if (!httpResponseMessage.IsSuccessStatusCode)
				{
					throw new Exception(text);
				}
				ProductLicense news = JsonConvert.DeserializeObject<ProductLicense>(text);
				if (news == null)
				{
					return null;
				}
				if (downloadImages)
				{
					ProductInfo[] news2 = news.ProductPlans;
					// Missing plans are treated as an empty list, so the loop simply does nothing.
					if (news2 == null)
					{
						news2 = Array.Empty<ProductInfo>();
					}
					ProductInfo[] array = news2;
					// Downloads run one after another. One failed picture aborts the whole load
					// and returns null, even if earlier pictures were saved.
					foreach (ProductInfo promRequest in array)
					{
						string picPath = await DownloadImageAsync(client, promRequest.PicPath);
						promRequest.PicPath = picPath;
					}
				}
				return news;
			}
			catch (Exception e)
			{
				this.LogError("Error getting news", e, true);
				return null;
			}
		});
	}
}
