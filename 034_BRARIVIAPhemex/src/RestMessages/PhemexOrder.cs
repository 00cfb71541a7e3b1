/*
 * Carries the fields of one order record as plain get/set pairs with no logic, validation or JSON
 * attributes. The property names are already lowerCamel, so a JSON binder can match keys by name
 * without any mapping. Anything absent from the input keeps its type default, null for strings and
 * 0 for numbers, and a missing number cannot be told apart from a genuine zero.
 */
namespace BRARIVIA.Phemex.RestMessages
{
  public class PhemexOrder
  {
    private string _orderID;
    private string _clOrdID;
    /// <summary>
    /// Prices and most quote-side amounts use long, while several base-side quantities and fee
    /// totals use int, so the fields do not all share one range.
    /// </summary>
    private long _priceEp;
    private string _action;
    private string _execInst;
    private string _trigger;
    private string _pegPriceType;
    private string _stopDirection;
    /// <summary>
    /// bizError is a raw integer with no mapping to a meaning here; it reads 0 both when the source
    /// sends 0 and when the key is absent.
    /// </summary>
    private int _bizError;
    private string _symbol;
    private string _side;
    /// <summary>
    /// baseQtyEv is int while quoteQtyEv is long; with Json.NET, a number beyond the Int32 range
    /// (above 2147483647) makes deserialization throw rather than wrap.
    /// </summary>
    private int _baseQtyEv;
    private string _ordType;
    private string _timeInForce;
    /// <summary>
    /// ordStatus, side, ordType, timeInForce and qtyType are free strings; any text, including null
    /// or empty, is accepted unchanged.
    /// </summary>
    private string _ordStatus;
    /// <summary>
    /// cumFeeEv, cumBaseQtyEv, cumBaseAmountEv and cumQuoteAmountEv are int, so the same 32-bit
    /// limit applies to these running totals.
    /// </summary>
    private int _cumFeeEv;
    private int _cumBaseQtyEv;
    private long _cumQuoteQtyEv;
    /// <summary>
    /// leavesBaseQtyEv and leavesQuoteQtyEv are stored independently of the cumulative fields; no
    /// relation between the two, such as cum plus leaves, is checked or derived here.
    /// </summary>
    private long _leavesBaseQtyEv;
    private long _leavesQuoteQtyEv;
    private long _avgPriceEp;
    private int _cumBaseAmountEv;
    private int _cumQuoteAmountEv;
    private long _quoteQtyEv;
    private string _qtyType;
    /// <summary>
    /// stopPxEp and pegOffsetValueEp default to 0 and carry no separate "unset" marker, so an order
    /// without a stop reads the same as one whose stop is 0.
    /// </summary>
    private long _stopPxEp;
    private int _pegOffsetValueEp;

    public string orderID
    {
      get
      {
        return this._orderID;
      }
      set
      {
        this._orderID = value;
      }
    }

    public string clOrdID
    {
      get
      {
        return this._clOrdID;
      }
      set
      {
        this._clOrdID = value;
      }
    }

    public long priceEp
    {
      get
      {
        return this._priceEp;
      }
      set
      {
        this._priceEp = value;
      }
    }

    public string action
    {
      get
      {
        return this._action;
      }
      set
      {
        this._action = value;
      }
    }

    public string execInst
    {
      get
      {
        return this._execInst;
      }
      set
      {
        this._execInst = value;
      }
    }

    public string trigger
    {
      get
      {
        return this._trigger;
      }
      set
      {
        this._trigger = value;
      }
    }

    public string pegPriceType
    {
      get
      {
        return this._pegPriceType;
      }
      set
      {
        this._pegPriceType = value;
      }
    }

    public string stopDirection
    {
      get
      {
        return this._stopDirection;
      }
      set
      {
        this._stopDirection = value;
      }
    }

    public int bizError
    {
      get
      {
        return this._bizError;
      }
      set
      {
        this._bizError = value;
      }
    }

    public string symbol
    {
      get
      {
        return this._symbol;
      }
      set
      {
        this._symbol = value;
      }
    }

    public string side
    {
      get
      {
        return this._side;
      }
      set
      {
        this._side = value;
      }
    }

    public int baseQtyEv
    {
      get
      {
        return this._baseQtyEv;
      }
      set
      {
        this._baseQtyEv = value;
      }
    }

    public string ordType
    {
      get
      {
        return this._ordType;
      }
      set
      {
        this._ordType = value;
      }
    }

    public string timeInForce
    {
      get
      {
        return this._timeInForce;
      }
      set
      {
        this._timeInForce = value;
      }
    }

    public string ordStatus
    {
      get
      {
        return this._ordStatus;
      }
      set
      {
        this._ordStatus = value;
      }
    }

    public int cumFeeEv
    {
      get
      {
        return this._cumFeeEv;
      }
      set
      {
        this._cumFeeEv = value;
      }
    }

    public int cumBaseQtyEv
    {
      get
      {
        return this._cumBaseQtyEv;
      }
      set
      {
        this._cumBaseQtyEv = value;
      }
    }

    public long cumQuoteQtyEv
    {
      get
      {
        return this._cumQuoteQtyEv;
      }
      set
      {
        this._cumQuoteQtyEv = value;
      }
    }

    public long leavesBaseQtyEv
    {
      get
      {
        return this._leavesBaseQtyEv;
      }
      set
      {
        this._leavesBaseQtyEv = value;
      }
    }

    public long leavesQuoteQtyEv
    {
      get
      {
        return this._leavesQuoteQtyEv;
      }
      set
      {
        this._leavesQuoteQtyEv = value;
      }
    }

    public long avgPriceEp
    {
      get
      {
        return this._avgPriceEp;
      }
      set
      {
        this._avgPriceEp = value;
      }
    }

    public int cumBaseAmountEv
    {
      get
      {
        return this._cumBaseAmountEv;
      }
      set
      {
        this._cumBaseAmountEv = value;
      }
    }

    public int cumQuoteAmountEv
    {
      get
      {
        return this._cumQuoteAmountEv;
      }
      set
      {
        this._cumQuoteAmountEv = value;
      }
    }

    public long quoteQtyEv
    {
      get
      {
        return this._quoteQtyEv;
      }
      set
      {
        this._quoteQtyEv = value;
      }
    }

    public string qtyType
    {
      get
      {
        return this._qtyType;
      }
      set
      {
        this._qtyType = value;
      }
    }

    public long stopPxEp
    {
      get
      {
        return this._stopPxEp;
      }
      set
      {
        this._stopPxEp = value;
      }
    }

    /// <summary>
    /// Unlike the long PegOffsetValueEp on the place-order request, this field is int.
    /// </summary>
    public int pegOffsetValueEp
    {
      get
      {
        return this._pegOffsetValueEp;
      }
      set
      {
        this._pegOffsetValueEp = value;
      }
    }
  }
}
