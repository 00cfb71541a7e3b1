/*
 * Describes one contract order that Json.NET sends as JSON. Settable properties carry caller
 * values. ActionBy, PegPriceType, TakeProfitEp, StopLossEp and PegOffsetValueEp are get-only and
 * are written with fixed values on every serialization. Because they lack setters, Json.NET
 * ignores those keys when reading JSON into this type.
 */
namespace BRARIVIA.Phemex.RestMessages
{
  public class PhemexPlaceContractOrderReq
  {
    private string _symbol;
    private string _clOrdID;
    private string _side;
    /// <summary>
    /// PriceEp and StopPxEp are nullable so that "not set" differs from 0; Json.NET writes null for
    /// them unless the serializer settings skip nulls.
    /// </summary>
    private long? _priceEp;
    /// <summary>
    /// OrderQty is a plain long, so an unassigned quantity is sent as 0 rather than omitted.
    /// </summary>
    private long _orderQty;
    private string _ordType;
    private bool _reduceOnly;
    private string _triggerType;
    private string _timeInForce;
    private bool _closeOnTrigger;
    private long? _stopPxEp;

    /// <summary>
    /// Computed on each read from o.dk with a fixed argument; no field backs it, so it cannot be
    /// changed per order.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("actionBy")]
    public string ActionBy
    {
      get
      {
        return o.dk(-679688964);
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("symbol")]
    public string Symbol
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

    [Newtonsoft.Json.JsonPropertyAttribute("clOrdID")]
    public string ClOrdID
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

    [Newtonsoft.Json.JsonPropertyAttribute("side")]
    public string Side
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

    [Newtonsoft.Json.JsonPropertyAttribute("priceEp")]
    public long? PriceEp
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

    [Newtonsoft.Json.JsonPropertyAttribute("orderQty")]
    public long OrderQty
    {
      get
      {
        return this._orderQty;
      }
      set
      {
        this._orderQty = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("ordType")]
    public string OrdType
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

    /// <summary>
    /// ReduceOnly and CloseOnTrigger default to false when not assigned and are always serialized,
    /// since bool has no unset state.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("reduceOnly")]
    public bool ReduceOnly
    {
      get
      {
        return this._reduceOnly;
      }
      set
      {
        this._reduceOnly = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("triggerType")]
    public string TriggerType
    {
      get
      {
        return this._triggerType;
      }
      set
      {
        this._triggerType = value;
      }
    }

    /// <summary>
    /// Like ActionBy, this value comes from o.dk on every read and cannot be set.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("pegPriceType")]
    public string PegPriceType
    {
      get
      {
        return o.dk(-679688955);
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("timeInForce")]
    public string TimeInForce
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

    /// <summary>
    /// Always 0: take-profit, stop-loss and peg offset cannot be set through this type, so every
    /// request carries 0 for all three.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("takeProfitEp")]
    public long TakeProfitEp
    {
      get
      {
        return 0;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("stopLossEp")]
    public long StopLossEp
    {
      get
      {
        return 0;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("pegOffsetValueEp")]
    public long PegOffsetValueEp
    {
      get
      {
        return 0;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("closeOnTrigger")]
    public bool CloseOnTrigger
    {
      get
      {
        return this._closeOnTrigger;
      }
      set
      {
        this._closeOnTrigger = value;
      }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("stopPxEp")]
    public long? StopPxEp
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
  }
}
