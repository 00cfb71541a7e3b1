/*
 * JSON model of one trading pair's details: name, price precision, initial and minimum margin,
 * order size bounds, expiration and a margin flag. Each property maps to a snake_case field name.
 */
using Newtonsoft.Json;

internal sealed class SymbolDetails2
{
    private string _pair;
    private int _pricePrecision;
    private decimal _initialMargin;
    private decimal _minimumMargin;
    private decimal _maximumOrderSize;
    private decimal _minimumOrderSize;
    private string _expiration;
    private bool _margin;

    [JsonProperty(PropertyName = "pair", NullValueHandling = NullValueHandling.Ignore)]
    public string Pair
    {
        get
        {
            return _pair;
        }
        set
        {
            _pair = value;
        }
    }

    /// <summary>
    /// With NullValueHandling.Ignore, a JSON null for this int is skipped on read, so the field
    /// keeps its default of 0. When writing, a non-nullable int is never null, so the field is
    /// always emitted.
    /// </summary>
    [JsonProperty(PropertyName = "price_precision", NullValueHandling = NullValueHandling.Ignore)]
    public int PricePrecision
    {
        get
        {
            return _pricePrecision;
        }
        set
        {
            _pricePrecision = value;
        }
    }

    /// <summary>
    /// The margin and order size figures use decimal, so values are held in base ten without the
    /// rounding a double would add.
    /// </summary>
    [JsonProperty(PropertyName = "initial_margin", NullValueHandling = NullValueHandling.Ignore)]
    public decimal InitialMargin
    {
        get
        {
            return _initialMargin;
        }
        set
        {
            _initialMargin = value;
        }
    }

    [JsonProperty(PropertyName = "minimum_margin", NullValueHandling = NullValueHandling.Ignore)]
    public decimal MinimumMargin
    {
        get
        {
            return _minimumMargin;
        }
        set
        {
            _minimumMargin = value;
        }
    }

    [JsonProperty(PropertyName = "maximum_order_size", NullValueHandling = NullValueHandling.Ignore)]
    public decimal MaximumOrderSize
    {
        get
        {
            return _maximumOrderSize;
        }
        set
        {
            _maximumOrderSize = value;
        }
    }

    /// <summary>
    /// Nothing checks that minimum_order_size is at most maximum_order_size; both are stored
    /// exactly as read.
    /// </summary>
    [JsonProperty(PropertyName = "minimum_order_size", NullValueHandling = NullValueHandling.Ignore)]
    public decimal MinimumOrderSize
    {
        get
        {
            return _minimumOrderSize;
        }
        set
        {
            _minimumOrderSize = value;
        }
    }

    [JsonProperty(PropertyName = "expiration", NullValueHandling = NullValueHandling.Ignore)]
    public string Expiration
    {
        get
        {
            return _expiration;
        }
        set
        {
            _expiration = value;
        }
    }

    /// <summary>
    /// The C# name differs from the JSON field "margin". If that field is absent or null, the flag
    /// stays false.
    /// </summary>
    [JsonProperty(PropertyName = "margin", NullValueHandling = NullValueHandling.Ignore)]
    public bool MarginEnabled
    {
        get
        {
            return _margin;
        }
        set
        {
            _margin = value;
        }
    }
}
