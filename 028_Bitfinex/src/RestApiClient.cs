/*
 * Defines two REST message types and a simple range holder. SymbolRequest is a GET to "2/tickers"
 * on the V2 descriptor, parsed by ResponseParser, and it adds a symbols parameter built from its
 * array. OrderRequest2 is a POST on the authenticated descriptor whose properties map to JSON
 * fields, and any field left null is omitted. Span stores a start and an end value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SymbolRequest : TypedMessage<ResponseParser>
{
    public SymbolRequest() : base(false, "2/tickers", ChannelDescriptor.V2, HttpMethod.Get)
    {
    }

    private string[] _symbols;

    public string[] GetSymbols()
    {
        return this._symbols;
    }

    public void SetSymbols(string[] value)
    {
        this._symbols = value;
    }

    protected internal override void AddParameters(Dictionary<string, string> parameters)
    {
        // The base parameters are added first. Because Dictionary.Add throws on a duplicate key,
        // this call fails if the base already put a "symbols" entry in the dictionary.
        base.AddParameters(parameters);
        // Each symbol is upper-cased and prefixed with the trading pair's "t", then joined with
        // commas, so ["btcusd","ethusd"] becomes tBTCUSD,tETHUSD. Throws if no symbols were set,
        // because _symbols is then null.
        parameters.Add("symbols", string.Join(",", _symbols.Select(o => "t" + o.ToUpper())));
    }
}

internal sealed class Span
{
    /// <summary>
    /// Start and end are stored exactly as given; nothing checks that start is not greater than
    /// end.
    /// </summary>
    private readonly long _start;

    private readonly long _end;

    public Span(long start, long end)
    {
        this._start = start;
        this._end = end;
    }

    public long Start()
    {
        return this._start;
    }

    public long End()
    {
        return this._end;
    }
}

internal sealed class OrderRequest2 : TypedMessage<ba>
{
    /// <summary>
    /// The id is nullable so that, with NullValueHandling.Ignore, an unset id leaves "order_id" out
    /// of the JSON entirely.
    /// </summary>
    private Nullable<long> _id;
    private string _symbol;
    private string _amount;
    private string _price;
    private string _exchange;
    private string _side;
    private string _type;

    public OrderRequest2()
        : base(true, ResourceStrings.LookupString(106668371), ChannelDescriptor.Authenticated, HttpMethod.Post)
    {
        // Exchange gets a default from the resource table here, so it is serialized unless a
        // caller sets it back to null.
        Exchange = ResourceStrings.LookupString(106668386);
    }

    [JsonProperty(PropertyName = "order_id", NullValueHandling = NullValueHandling.Ignore)]
    public Nullable<long> OrderId
    {
        get
        {
            return this._id;
        }
        set
        {
            this._id = value;
        }
    }

    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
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
    
    /// <summary>
    /// Amount and Price are held as strings, so they are written as JSON strings and are never
    /// parsed or rounded here.
    /// </summary>
    [JsonProperty(PropertyName = "amount", NullValueHandling = NullValueHandling.Ignore)]
    public string Amount
    {
        get
        {
            return this._amount;
        }
        set
        {
            this._amount = value;
        }
    }

    [JsonProperty(PropertyName = "price", NullValueHandling = NullValueHandling.Ignore)]
    public string Price
    {
        get
        {
            return this._price;
        }
        set
        {
            this._price = value;
        }
    }

    [JsonProperty(PropertyName = "exchange", NullValueHandling = NullValueHandling.Ignore)]
    public string Exchange
    {
        get
        {
            return this._exchange;
        }
        set
        {
            this._exchange = value;
        }
    }

    [JsonProperty(PropertyName = "side", NullValueHandling = NullValueHandling.Ignore)]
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

    [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
    public string OrderType
    {
        get
        {
            return this._type;
        }
        set
        {
            this._type = value;
        }
    }
}
