/*
 * Holds one row of a trade alert list: either a trade row built from a BigTrade model or a best
 * bid and ask row that has no model. Most members store whatever callers set, with no checks. The
 * exception is Model, whose setter copies the model's last price, previous ask and bid prices,
 * direction and market name into the row's own fields. Those copied fields therefore show the
 * model as it was when last assigned, and direct setters can later override them. Type is fixed by
 * the constructor used.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using ChartPanels;

internal sealed class BigTradeItem
{
    private BigTrade _model;
    private readonly AlertType _type;
    private DateTime _time;
    private string _marketName;
    private decimal? _nPrice;
    private decimal? _nVolume;
    private string _note;
    private TradeDirection _direction;
    private decimal? _bid;
    private decimal? _ask;
    private string _exchange;
    private decimal? _sessionHigh;
    private decimal? _sessionLow;
    private decimal? _sessionOpen;
    private double _weight;
    private bool _isMarked;
    private int _tradeCount;
    private bool _isAggressive;
    /// <summary>
    /// These integer prices, like the direction and market name, are filled from the model by
    /// SetLastPrice rather than computed in this class.
    /// </summary>
    private int _lastPrice;
    private int _prevAskPrice;
    private int _prevBidPrice;
    private DateTime _startTime;
    private bool _isActive;
    private List<ParseContext> _levels;

    /// <summary>
    /// The sender is required because the Model setter reads its members. With bMarketTime the
    /// weight is 1 and the start time is the current local time; otherwise the weight is 0 and the
    /// start time keeps its default. bCombined becomes IsActive.
    /// </summary>
    public BigTradeItem(BigTrade sender, bool bMarketTime, bool bCombined)
    {
        if (sender == null)
            throw new ArgumentNullException(nameof(sender));
        _type = AlertType.BigTrade;
        SetIsActive(bCombined);
        // The empty name is only a starting value: assigning Model next overwrites it with the
        // sender's market name.
        SetMarketName(string.Empty);
        Model = sender;
        SetWeight(bMarketTime ? 1 : 0);
        if (bMarketTime)
            SetStartTime(DateTime.Now);
    }

    /// <summary>
    /// The level-1 row: the best bid and ask, with no trade behind it.
    /// </summary>
    public BigTradeItem()
    {
        // No model is attached here, so LastPrice, the previous bid and ask prices, Direction,
        // weight and IsActive keep their defaults until a caller sets them.
        _type = AlertType.BestBidAsk;
        SetMarketName(string.Empty);
    }

    public AlertType Type { get => _type; }

    public DateTime Time
    {
        get => _time; set
        {
            _time = value;
        }
    }

    public string GetMarketName()
    {
        return _marketName;
    }

    public void SetMarketName(string value)
    {
        _marketName = value;
    }

    public decimal? Price
    {
        get => _nPrice;
        set
        {
            _nPrice = value;
        }
    }
    public decimal? Volume
    {
        get => _nVolume;
        set
        {
            _nVolume = value;
        }
    }

    public string GetNote()
    {
        return _note;
    }

    public void SetNote(string value)
    {
        _note = value;
    }

    public TradeDirection Direction
    {
        get => _direction;
        set
        {
            _direction = value;
        }
    }
    public decimal? Bid
    {
        get => _bid;
        set
        {
            _bid = value;
        }
    }
    public decimal? Ask
    {
        get => _ask;
        set
        {
            _ask = value;
        }
    }

    public string GetExchange()
    {
        return _exchange;
    }

    public void SetExchange(string value)
    {
        _exchange = value;
    }

    public decimal? GetSessionHigh()
    {
        return _sessionHigh;
    }

    public void SetSessionHigh(decimal? value)
    {
        _sessionHigh = value;
    }

    public decimal? GetSessionLow()
    {
        return _sessionLow;
    }

    public void SetSessionLow(decimal? value)
    {
        _sessionLow = value;
    }

    public decimal? GetSessionOpen()
    {
        return _sessionOpen;
    }

    public void SetSessionOpen(decimal? value)
    {
        _sessionOpen = value;
    }

    public double GetWeight()
    {
        return _weight;
    }

    public void SetWeight(double value)
    {
        _weight = value;
    }

    public bool GetIsMarked()
    {
        return _isMarked;
    }

    public void SetIsMarked(bool value)
    {
        _isMarked = value;
    }

    public int GetTradeCount()
    {
        return _tradeCount;
    }

    public void SetTradeCount(int value)
    {
        _tradeCount = value;
    }

    public bool GetIsAggressive()
    {
        return _isAggressive;
    }

    public void SetIsAggressive(bool value)
    {
        _isAggressive = value;
    }

    public int LastPrice
    {
        get => _lastPrice; set
        {
            _lastPrice = value;
        }
    }

    public int GetPrevAskPrice()
    {
        return _prevAskPrice;
    }

    public void SetPrevAskPrice(int value)
    {
        _prevAskPrice = value;
    }

    public int GetPrevBidPrice()
    {
        return _prevBidPrice;
    }

    public void SetPrevBidPrice(int value)
    {
        _prevBidPrice = value;
    }

    public BigTrade Model
    {
        get => _model; set
        {
            // Assigning the model already held, or null while none is held, returns early without
            // copying its values again.
            if (Equals(_model, value))
                return;
            // When the value differs it must not be null, because SetLastPrice reads its members
            // straight away.
            _model = value;
            SetLastPrice(value);
        }
    }

    public DateTime GetStartTime()
    {
        return _startTime;
    }

    public void SetStartTime(DateTime value)
    {
        _startTime = value;
    }

    public bool GetIsActive()
    {
        return _isActive;
    }

    public void SetIsActive(bool value)
    {
        _isActive = value;
    }

    public List<ParseContext> GetLevels()
    {
        return _levels;
    }

    public void SetLevels(List<ParseContext> value)
    {
        _levels = value;
    }

    void SetLastPrice(BigTrade value)
    {
        LastPrice = value.LastPrice;
        // A missing previous ask or bid quote is stored as 0. For example, with no PrevAsk and a
        // PrevBid of 105, the row stores 0 and 105.
        SetPrevAskPrice(value.PrevAsk?.Price ?? 0);
        SetPrevBidPrice(value.PrevBid?.Price ?? 0);
        Direction = value.Direction;
        SetMarketName(value.Market.Name());
    }
}
