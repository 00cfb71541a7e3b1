/*
 * Holds the credentials, account mode and endpoint addresses used to connect to the exchange. The
 * endpoints default to CoreConstants values, and every property can be set.
 */
using System.Runtime.CompilerServices;
using BRARIVIA.Localization;

namespace BRARIVIA.Okx;

public class OkxApiSettings
{
    /// <summary>
    /// Off by default, so a new settings object targets a regular rather than a demo account.
    /// </summary>
    private bool demoAccount = false;
    
    /// <summary>
    /// Null until set, so no portfolio is chosen by default.
    /// </summary>
    private string portfolioName = null;
    
    /// <summary>
    /// Starts as the localized prompt text instead of a real key, until the user replaces it.
    /// </summary>
    private string key = Strings.ApiKeyPrompt;
    
    private string secret = "";
    private string passPhrase = "";

    public string Key
    {
      get
      {
        return this.key;
      }
      set
      {
        this.key = value;
      }
    }

    public string Secret
    {
      get
      {
        return this.secret;
      }
      set
      {
        this.secret = value;
      }
    }

    public string PassPhrase
    {
      get
      {
        return this.passPhrase;
      }
      set
      {
        this.passPhrase = value;
      }
    }

    public bool DemoAccount
    {
      get
      {
        return this.demoAccount;
      }
      set
      {
        this.demoAccount = value;
      }
    }

    public string PortfolioName
    {
      get
      {
        return this.portfolioName;
      }
      set
      {
        this.portfolioName = value;
      }
    }

    /// <summary>
    /// The REST address the requests' paths resolve against.
    /// </summary>
    public string RestUrl { get; set; } = CoreConstants.ExchangeRestApi;

    /// <summary>
    /// The public and private WebSocket addresses have separate defaults, so either one can be
    /// redirected on its own.
    /// </summary>
    public string PublicWsUrl { get; set; } = CoreConstants.ExchangePublicWs;

    public string PrivateWsUrl { get; set; } = CoreConstants.ExchangePrivateWs;

    /// <summary>
    /// When a signed request expires (Unix milliseconds): 15 seconds from now, the REST client's timeout.
    /// </summary>
    public string ExpTime => DateTimeOffset.UtcNow.AddSeconds(15).ToUnixTimeMilliseconds().ToString();
}
