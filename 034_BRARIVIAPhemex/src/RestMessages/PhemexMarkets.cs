/*
 * Holds one market-definition payload: arrays of currencies, products and perpetual products, two
 * generations of risk-limit and leverage tables, a scale integer and a checksum string. Json.NET
 * fills each property through its setter by matching the attribute name to a JSON key. Keys absent
 * from the payload leave the arrays null and RatioScale at 0, so callers must check for null
 * before iterating.
 */
namespace BRARIVIA.Phemex.RestMessages
{
  public class PhemexMarkets
  {
    private CurrencyInfo[] _currencies;
    private PhemexProduct[] _products;
    private PhemexPerpProduct[] _perpProducts;
    private RiskLimitInfo[] _riskLimits;
    private Leverage[] _leverages;
    private RiskLimitsV2[] _riskLimitsV2;
    private LeveragesV2[] _leveragesV2;
    private int _ratioScale;
    private string _md5Checksum;

    [Newtonsoft.Json.JsonPropertyAttribute("currencies")]
    public CurrencyInfo[] Currencies
    {
      get
      {
        return this._currencies;
      }
      set
      {
        this._currencies = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("products")]
    public PhemexProduct[] Products
    {
      get
      {
        return this._products;
      }
      set
      {
        this._products = value;
      }
    }

    /// <summary>
    /// The JSON key is perpProductsV2, not perpProducts, so a payload that carries only a
    /// perpProducts key leaves this array null.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("perpProductsV2")]
    public PhemexPerpProduct[] PerpProducts
    {
      get
      {
        return this._perpProducts;
      }
      set
      {
        this._perpProducts = value;
      }
    }

    /// <summary>
    /// The riskLimits/leverages pair and the riskLimitsV2/leveragesV2 pair are stored side by side;
    /// nothing here links or reconciles them, so callers choose which set to read.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("riskLimits")]
    public RiskLimitInfo[] RiskLimits
    {
      get
      {
        return this._riskLimits;
      }
      set
      {
        this._riskLimits = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("leverages")]
    public Leverage[] Leverages
    {
      get
      {
        return this._leverages;
      }
      set
      {
        this._leverages = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("riskLimitsV2")]
    public RiskLimitsV2[] RiskLimitsV2
    {
      get
      {
        return this._riskLimitsV2;
      }
      set
      {
        this._riskLimitsV2 = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("leveragesV2")]
    public LeveragesV2[] LeveragesV2
    {
      get
      {
        return this._leveragesV2;
      }
      set
      {
        this._leveragesV2 = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("ratioScale")]
    public int RatioScale
    {
      get
      {
        return this._ratioScale;
      }
      set
      {
        this._ratioScale = value;
      }
    }

    /// <summary>
    /// Stored exactly as received; no hash is computed or compared in this class.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("md5Checksum")]
    public string Md5Checksum
    {
      get
      {
        return this._md5Checksum;
      }
      set
      {
        this._md5Checksum = value;
      }
    }
  }
}
