/// <summary>
/// Mutable record of one currency's wallet figures, each kept in its own private field behind a
/// get/set method pair that does no validation or conversion. Eleven figures are decimals,
/// precision and version are ints, and all of them start at zero; the currency starts as null.
/// Nothing links the figures to each other: setting the total does not change available, reserved
/// or locked, so any relation between them has to be kept by the caller.
/// </summary>
internal sealed class WalletBalance
{
    private string _currency;
    private decimal _total;
    private decimal _available;
    private decimal _reserved;
    private int _precision;
    private decimal _interest;
    private decimal _locked;
    private int _version;
    private decimal _rate;
    private decimal _fee;
    private decimal _margin;
    private decimal _limit;
    private decimal _floor;
    private decimal _ceiling;

    public string GetCurrency()
    {
        return this._currency;
    }

    public void SetCurrency(string value)
    {
        this._currency = value;
    }

    public decimal GetTotal()
    {
        return this._total;
    }

    public void SetTotal(decimal value)
    {
        this._total = value;
    }

    public decimal GetAvailable()
    {
        return this._available;
    }

    public void SetAvailable(decimal value)
    {
        this._available = value;
    }

    public decimal GetReserved()
    {
        return this._reserved;
    }

    public void SetReserved(decimal value)
    {
        this._reserved = value;
    }

    public int GetPrecision()
    {
        return this._precision;
    }

    public void SetPrecision(int value)
    {
        this._precision = value;
    }

    public decimal GetInterest()
    {
        return this._interest;
    }

    public void SetInterest(decimal value)
    {
        this._interest = value;
    }

    public decimal GetLocked()
    {
        return this._locked;
    }

    public void SetLocked(decimal value)
    {
        this._locked = value;
    }

    public int GetVersion()
    {
        return this._version;
    }

    public void SetVersion(int value)
    {
        this._version = value;
    }

    public decimal GetRate()
    {
        return this._rate;
    }

    public void SetRate(decimal value)
    {
        this._rate = value;
    }

    public decimal GetFee()
    {
        return this._fee;
    }

    public void SetFee(decimal value)
    {
        this._fee = value;
    }

    public decimal GetMargin()
    {
        return this._margin;
    }

    public void SetMargin(decimal value)
    {
        this._margin = value;
    }

    public decimal GetLimit()
    {
        return this._limit;
    }

    public void SetLimit(decimal value)
    {
        this._limit = value;
    }

    public decimal GetFloor()
    {
        return this._floor;
    }

    public void SetFloor(decimal value)
    {
        this._floor = value;
    }

    public decimal GetCeiling()
    {
        return this._ceiling;
    }

    public void SetCeiling(decimal value)
    {
        this._ceiling = value;
    }
}
