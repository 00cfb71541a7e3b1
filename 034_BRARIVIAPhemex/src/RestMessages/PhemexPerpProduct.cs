/*
 * Extends PhemexProductBase with the extra fields of a perpetual product as Json.NET-mapped
 * properties. Price, value and quantity limits arrive and stay as strings, which keeps the decimal
 * text exactly as sent. Any comparison or arithmetic therefore needs an explicit parse, for
 * example with decimal.Parse and CultureInfo.InvariantCulture.
 */
namespace BRARIVIA.Phemex.RestMessages
{
  public class PhemexPerpProduct : PhemexProductBase
  {
    private string _baseCurrency;
    private string _maxPriceRp;
    private string _minOrderValueRv;
    private string _minPriceRp;
    /// <summary>
    /// QtyPrecision is the only numeric-typed field here; a missing key leaves it 0, which cannot
    /// be told apart from a precision of 0.
    /// </summary>
    private int _qtyPrecision;
    private string _qtyStepSize;
    private string _tipOrderQtyRq;

    [Newtonsoft.Json.JsonPropertyAttribute("baseCurrency")]
    public string BaseCurrency
    {
      get
      {
        return this._baseCurrency;
      }
      set
      {
        this._baseCurrency = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("maxPriceRp")]
    public string MaxPriceRp
    {
      get
      {
        return this._maxPriceRp;
      }
      set
      {
        this._maxPriceRp = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("minOrderValueRv")]
    public string MinOrderValueRv
    {
      get
      {
        return this._minOrderValueRv;
      }
      set
      {
        this._minOrderValueRv = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("minPriceRp")]
    public string MinPriceRp
    {
      get
      {
        return this._minPriceRp;
      }
      set
      {
        this._minPriceRp = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("qtyPrecision")]
    public int QtyPrecision
    {
      get
      {
        return this._qtyPrecision;
      }
      set
      {
        this._qtyPrecision = value;
      }
    }

    /// <summary>
    /// QtyStepSize is kept as text alongside QtyPrecision; nothing here checks that the two agree.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("qtyStepSize")]
    public string QtyStepSize
    {
      get
      {
        return this._qtyStepSize;
      }
      set
      {
        this._qtyStepSize = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("tipOrderQtyRq")]
    public string TipOrderQtyRq
    {
      get
      {
        return this._tipOrderQtyRq;
      }
      set
      {
        this._tipOrderQtyRq = value;
      }
    }
  }
}
