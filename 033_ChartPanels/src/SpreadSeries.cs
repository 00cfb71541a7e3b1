/*
 * Builds a price series for a spread defined by a text formula over several instruments. Each
 * leg's quotes and trades become formula inputs, and the result is emitted in tick units. The
 * constructor stores the formula, and SubstitutionTokens, run once, rewrites instrument names and
 * classes in the lowered copy into keys that index _symbols. TryInitialize, usually run on a pool
 * thread through StartBackgroundLoad, parses the formula, waits for every leg to initialize, sets
 * digits and tick size, and subscribes to each leg's trade and depth events. Those events,
 * ApplyTickSize and ProcessHistory all end in Load, which keeps the latest price per leg in three
 * maps (long, short, trade) and evaluates the formula once they are filled. Tick data is raised
 * only after ApplyTickSize has run, and UnsubscribeAll detaches the events and stops it again.
 */
using System.Globalization;
using OBVENO.Types;
using BRARIVIA.Platform.Spreads;
using Utils.Common;
using Utils.Common.Logging;

public sealed class SpreadSeries : BaseLoggerSource
{
#region Fields

  /// <summary>
  /// Parse result of the lowered formula, set by TryInitialize. It is null before that, yet
  /// GetDepth, GetInstruments and the flag and name lookups in LoadDepthData, LoadBigTradeData and
  /// Load dereference it.
  /// </summary>
  private SettingsSnapshot _instance;
  /// <summary>
  /// Maps each key that SubstitutionTokens wrote into the lowered formula to its instrument. The
  /// count of this map is also the target that Load compares the price maps against.
  /// </summary>
  private readonly Dictionary<string, InstrumentFeed> _symbols = new();
  private readonly FormulaEvaluator _parser = new();
  /// <summary>
  /// Latest trade-side price per key. Load selects it for SpreadType.Tick and for any type other
  /// than Long or Short.
  /// </summary>
  private readonly Dictionary<string, PricePoint> _tickSpreadInfos = new();
  /// <summary>
  /// Latest long-side price per key, selected by Load for SpreadType.Long; evaluating it yields
  /// Ask.
  /// </summary>
  private readonly Dictionary<string, PricePoint> _longSpreadBidInfos = new();
  /// <summary>
  /// Latest short-side price per key, selected by Load for SpreadType.Short; evaluating it yields
  /// Bid.
  /// </summary>
  private readonly Dictionary<string, PricePoint> _shortSpreadsAskInfos = new();
  private readonly HistoryMarketDataSource _spreadInstrumentHelper;
  private readonly TradingSession _spreadInstruments;
  /// <summary>
  /// One detach action per leg, added in TryInitialize and run and cleared by UnsubscribeAll.
  /// </summary>
  private readonly List<Action> _unsubscribers = new();
  private string _formula = string.Empty;
  /// <summary>
  /// Lowercased formula with decimal separators normalized and, after SubstitutionTokens, names and
  /// classes replaced by _symbols keys. The parser only ever sees this copy.
  /// </summary>
  private string _lowerFormula = string.Empty;
  /// <summary>
  /// Display text returned by GetResultFormat and built into Name; TryInitialize swaps instrument
  /// names in it for instrument codes.
  /// </summary>
  private string _name;
  /// <summary>
  /// Makes SubstitutionTokens run once, so a second call cannot re-add keys to _symbols or rewrite
  /// the formula again.
  /// </summary>
  private bool _isInitialized;
  private DateTime _lastTime;
  private SpreadSettings _settings;
  /// <summary>
  /// Gate for raising tick data from Load. Only ApplyTickSize sets it, and UnsubscribeAll clears
  /// it.
  /// </summary>
  private bool _isLastPriceExisted;
  /// <summary>
  /// Latch set by Load once all three price maps hold an entry per leg; nothing here resets it.
  /// </summary>
  private bool _allPricesReceived;
  /// <summary>
  /// Raised by WaitForLoaded after every leg reports initialized.
  /// </summary>
  private Action _loaded;
  /// <summary>
  /// Raised by OnBackgroundLoad with TryInitialize's result and this series.
  /// </summary>
  private Action<bool, SpreadSeries> _loadComplete;
  private Action<List<Tick>> _loadData;
  private Action<int, int> _loadLastBidAndAsk;
  /// <summary>
  /// Despite the name, this holds the DateTime handlers added by AddTimeHandler and invoked by
  /// RaiseTime.
  /// </summary>
  private Action<DateTime> _loadTickSize;
  private int _digits;
  private double _tickSize;
  private string _symbolPriceFormat;
  /// <summary>
  /// Ask, Bid and Last hold evaluated spread prices in tick units (price divided by TickSize), not
  /// in price units.
  /// </summary>
  private int _ask;
  private int _bid;
  private int _last;

  #endregion

  #region Constructor

  public SpreadSeries(SpreadSettings settings, TradingSession spreadInstruments, HistoryMarketDataSource instrumentService)
  {
    // instrumentService supplies the instrument list that SubstitutionTokens searches, so it is
    // checked before anything is stored.
    if (instrumentService == null)
    {
      throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805383590));
    }
    _spreadInstruments = spreadInstruments;
    _spreadInstrumentHelper = instrumentService;
    Settings = settings;
    var formula = settings.Formula;
    // A formula starting with '-' gets a looked-up prefix before any other step, so the stored
    // formula, the lowered copy and the display name all carry it.
    if (formula.Length > 0 && formula[0] == '-')
    {
      formula = EmbeddedStringLoader.Lookup(1805328095) + formula;
    }

    SetFormula(formula);
    SetLowerFormula(formula.ToLower());
    // The display name is captured here, before separators are normalized on the next step and
    // before token substitution, so it keeps the user's lowercased spelling.
    SetResultFormat(GetLowerFormula());

    var sep = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;

    // Both looked-up strings become the invariant decimal separator '.' in the parsed copy only;
    // _formula and the display name are left as typed.
    SetLowerFormula(GetLowerFormula().Replace(EmbeddedStringLoader.Lookup(1805331924), sep).Replace(EmbeddedStringLoader.Lookup(1805364983), sep));
  }

  #endregion

  #region Methods

  /// <summary>
  /// Adds a handler with a compare-exchange loop: if another thread changed _loaded between the
  /// read and the swap, the combine is retried on the new value. The other three methods using this
  /// loop differ only in the field and the remove/combine call.
  /// </summary>
  public void AddCompletedHandler(Action action)
  {
    Action currHandler, newHandler;
    do
    {
      currHandler = _loaded;
      newHandler = (Action)Delegate.Combine(currHandler, action);
    } while (Interlocked.CompareExchange(ref _loaded, newHandler, currHandler) != currHandler);
  }

  public void RemoveCompletedHandler(Action action)
  {
    Action currHandler, newHandler;
    do
    {
      currHandler = _loaded;
      newHandler = (Action)Delegate.Remove(currHandler, action);
    } while (Interlocked.CompareExchange(ref _loaded, newHandler, currHandler) != currHandler);
  }

  public void AddResultHandler(Action<bool, SpreadSeries> action)
  {
    Action<bool, SpreadSeries> currHandler, newHandler;
    do
    {
      currHandler = _loadComplete;
      newHandler = (Action<bool, SpreadSeries>)Delegate.Combine(currHandler, action);
    } while (Interlocked.CompareExchange(ref _loadComplete, newHandler, currHandler) != currHandler);
  }

  public void RemoveResultHandler(Action<bool, SpreadSeries> action)
  {
    Action<bool, SpreadSeries> currHandler, newHandler;
    do
    {
      currHandler = _loadComplete;
      newHandler = (Action<bool, SpreadSeries>)Delegate.Remove(currHandler, action);
    } while (Interlocked.CompareExchange(ref _loadComplete, newHandler, currHandler) != currHandler);
  }

  public int Digits
  {
    get => _digits;
    set => _digits = value;
  }

  public double TickSize
  {
    get => _tickSize;
    set => _tickSize = value;
  }

  public string GetDisplayFormat()
  {
    return _symbolPriceFormat;
  }

  public void SetDisplayFormat(string value)
  {
    _symbolPriceFormat = value;
  }

  public int Ask
  {
    get => _ask;
    set => _ask = value;
  }

  public int Bid
  {
    get => _bid;
    set => _bid = value;
  }

  public int Last
  {
    get => _last;
    set => _last = value;
  }

  public string GetFormula()
  {
    return _formula;
  }

  public void SetFormula(string value)
  {
    _formula = value;
  }

  public string GetLowerFormula()
  {
    return _lowerFormula;
  }

  public void SetLowerFormula(string value)
  {
    _lowerFormula = value;
  }

  public string GetResultFormat()
  {
    return _name;
  }

  public void SetResultFormat(string value)
  {
    _name = value;
  }

  public string Name
  {
    get
    {
      var name = GetResultFormat();
      if (Settings.IsCalculationByPointValue)
      {
        name += EmbeddedStringLoader.Lookup(1805381748);
      }
      return name;
    }
  }

  private bool IsLastPriceExisted
  {
    get => _isLastPriceExisted;
    set => _isLastPriceExisted = value;
  }

  public DateTime GetLastBarTime()
  {
    return _lastTime;
  }

  public void SetLastBarTime(DateTime value)
  {
    _lastTime = value;
  }

  public SpreadSettings Settings
  {
    get => _settings;
    set => _settings = value;
  }

  /// <summary>
  /// Valid only after TryInitialize has parsed the formula, because _instance is null until then.
  /// </summary>
  public OrderSpecCollection GetDepth()
  {
    return _instance.GetSettings();
  }

  public List<InstrumentFeed> GetInstruments()
  {
    return _instance.GetSettings().GetOrderSpecs().Select(s => s.Instrument).ToList();
  }

  /// <summary>
  /// Keeps the largest CurrDay.BeginTime.Date among the legs, so it returns the latest day, not the
  /// earliest. With no legs, it returns the default DateTime. For example, legs beginning on day 3
  /// and day 5 yield day 5.
  /// </summary>
  public DateTime GetEarliestDay()
  {
    var earliestTime = new DateTime();

    foreach (var item in _symbols)
    {
      if (item.Value.CurrDay.BeginTime.Date <= earliestTime)
      {
        continue;
      }
      earliestTime = item.Value.CurrDay.BeginTime.Date;
    }

    return earliestTime;
  }

  /// <summary>
  /// Blocks the calling thread, polling every 100 ms until every leg in _symbols is initialized,
  /// then raises the completed handlers. If no leg was substituted, the loop ends at once.
  /// </summary>
  public void WaitForLoaded()
  {
    SubstitutionTokens();

    while (true) // wait while completed
    {
      var loaded = true;
      foreach (var item in _symbols.Values)
      {
        if (!item.IsInitialized())
        {
          loaded = false;
        }
      }
      if (loaded)
      {
        break;
      }
      Thread.Sleep(100);
    }

    DelegateExtensions.SafeInvoke(_loaded);
  }

  /// <summary>
  /// Only the first character is checked: a letter, a digit or one of - ( ) + passes, so "(a-b)" is
  /// accepted and "*a" or an empty string is rejected. The rest of the text is not inspected.
  /// </summary>
  public static bool IsValidFormula(string token)
  {
    if (token.Length == 0)
    {
      return false;
    }
    var ch = token[0];
    if (!char.IsLetterOrDigit(ch))
    {
      if (ch != '-' && ch != '(' && ch != ')' && ch != '+')
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Замена
  /// </summary>
  private void SubstitutionTokens()
  {
    InstrumentFeed symbol = default;
    if (_isInitialized)
    {
      return;
    }
    _isInitialized = true;

    // Continuous-futures instruments are matched first, by full name. The same list is then
    // extended below, so the class pass sees these instruments again alongside the new types.
    var values = new List<InstrumentFeed>();

    values.AddRange(_spreadInstrumentHelper.Instruments.Where(i => i.Type == SymbolType.EquityContinuousFutures));
    values.AddRange(_spreadInstrumentHelper.Instruments.Where(i => i.Type == SymbolType.ContinuousFutures));
    values.AddRange(_spreadInstrumentHelper.Instruments.Where(i => i.Type == SymbolType.FuturesContinuousCarryAdjusted));

    foreach (var item in values)
    {
      if (!GetLowerFormula().Contains(item.Name.ToLower()))
      {
        continue;
      }
      symbol = item;

      // The key is a looked-up prefix plus the instrument id. Any '-' is turned into '~' so the
      // key, once spliced into the formula text, holds no minus sign. Dictionary.Add throws if two
      // instruments produce the same key.
      var replace = EmbeddedStringLoader.Lookup(1805383618) + symbol.InstrumentId.ToString(CultureInfo.InvariantCulture);
      replace = replace.Replace('-', '~');
      _symbols.Add(replace, symbol);
      SetLowerFormula(GetLowerFormula().Replace(symbol.Name.ToLower(), replace));
    }

    // Second pass: for every listed instrument, including the continuous ones above, each
    // occurrence of its lowercased Class is looked for as a whole word.
    values.AddRange(_spreadInstrumentHelper.Instruments.Where(i => i.Type == SymbolType.FuturesNonCommodity));
    values.AddRange(_spreadInstrumentHelper.Instruments.Where(i => i.Type == SymbolType.Future));

    values.AddRange(_spreadInstrumentHelper.Instruments.Where(i => i.Type == SymbolType.Index));
    values.AddRange(_spreadInstrumentHelper.Instruments.Where(i => i.Type == SymbolType.Forex));

    foreach (var item in values)
    {
      var pos = -1;
      while (true)
      {
        // The search restarts just past the previous hit, so after a replacement it resumes inside
        // the inserted key. An occurrence left unreplaced is skipped rather than found again.
        pos = GetLowerFormula().IndexOf(item.Class.ToLower(), pos + 1, StringComparison.Ordinal);
        if (pos == -1)
        {
          break;
        }

        // A hit preceded or followed by a letter or digit is part of a longer word and is skipped.
        // For example, with class "cl", "cl-ng" matches at 0, while "clx" does not.
        if (pos > 0)
        {
          var ch1 = GetLowerFormula()[pos - 1];
          if (char.IsLetterOrDigit(ch1))
          {
            continue;
          }
        }

        var fl = item.Class.Length;
        var posEnd = pos + fl;
        if (posEnd < GetLowerFormula().Length)
        {
          var ch2 = GetLowerFormula()[posEnd];
          if (char.IsLetterOrDigit(ch2))
          {
            continue;
          }
        }

        // The replacement points at the first registered instrument with the same Class, compared
        // case-sensitively, not necessarily at item itself. If none is registered, the text stays
        // and the search moves on.
        var inst = values.FirstOrDefault(i => i.Class == item.Class && i.IsRegistered());
        if (inst != null)
        {
          var replace = EmbeddedStringLoader.Lookup(1805383597) + inst.InstrumentId.ToString(CultureInfo.InvariantCulture);
          replace = replace.Replace('-', '~');
          // A duplicate key is not re-added, but the text at pos is still replaced.
          if (!_symbols.ContainsKey(replace))
          {
            _symbols.Add(replace, inst);
          }
          SetLowerFormula(GetLowerFormula().Remove(pos, fl).Insert(pos, replace));
        }
      }
    }
  }

  public void StartBackgroundLoad()
  {
    ThreadPool.QueueUserWorkItem(OnBackgroundLoad);
  }

  /// <summary>
  /// Runs from OnBackgroundLoad; any exception inside is turned into a false result. It returns
  /// false without subscribing when some formula variable has no key in _symbols.
  /// </summary>
  protected bool TryInitialize()
  {
    try
    {
      SubstitutionTokens();
      _instance = _parser.Parse(GetLowerFormula());
      var variables = _parser.FindVariables(GetLowerFormula());
      var text = EmbeddedStringLoader.Lookup(1805383554);
      foreach (var spec in _instance.GetSettings().GetOrderSpecs())
      {
        // Each parsed leg whose fallback name is a substitution key is bound to that instrument.
        // The multiplier is the tick multiplier in point-value mode and 1 otherwise.
        if (_symbols.ContainsKey(spec.FallbackName))
        {
          spec.Instrument = _symbols[spec.FallbackName];
        }
        spec.Multiplier = Settings.IsCalculationByPointValue ? spec.Instrument.GetTickMultiplier() : 1d;
        text = text + Environment.NewLine + spec;
      }
      LoggerHelper.LogInfo(this, text);
      var keys = variables.Where(i => !_symbols.ContainsKey(i)).ToList();
      if (keys.Count != 0) // some contract has no proper ticker
      {
        return false;
      }

      // Same blocking poll as WaitForLoaded, so leg prices and digits read below are only used
      // once every leg is initialized.
      while (true) // wait while completed
      {
        var loaded = true;
        foreach (var item in _symbols.Values)
        {
          if (!item.IsInitialized())
          {
            loaded = false;
          }
        }
        if (loaded)
        {
          break;
        }
        Thread.Sleep(100);
      }

      var maxDigits = 0;
      foreach (var item in _symbols.Values)
      {
        // In the display text, a full instrument name becomes its code; otherwise the class
        // becomes the code plus a looked-up suffix. The loop also tracks the latest trade date and
        // the largest leg Digits.
        if (GetResultFormat().IndexOf(item.Name.ToLower(), StringComparison.Ordinal) != -1)
        {
          SetResultFormat(GetResultFormat().Replace(item.Name.ToLower(), item.InstrumentCode().ToLower()));
        }
        else
        {
          SetResultFormat(GetResultFormat().Replace(item.Class.ToLower(), item.InstrumentCode().ToLower() + EmbeddedStringLoader.Lookup(1805383576)));
        }

        if (item.GetLastTradeDate() > GetLastBarTime())
        {
          SetLastBarTime(item.GetLastTradeDate());
        }
        if (item.Digits > maxDigits)
        {
          maxDigits = item.Digits;
        }
      }
      foreach (var pair in _symbols)
      {
        // Each closure captures its own pair, and the matching detach action is stored, so
        // UnsubscribeAll removes exactly these handlers.
        Action<List<BigTrade>> onBigTrades = trStream => LoadBigTradeData(trStream, pair);
        Action<BigTrade> onBigTrade = trStream => LoadBigTradeData(trStream, pair);
        Action<List<OBVENOMarketDepthEventArgs>> onDepth = depths => LoadDepthData(pair);
        pair.Value.OnNewBigTrades += onBigTrades;
        pair.Value.OnUpdateBigTrade += onBigTrade;
        pair.Value.OnNewDepthData += onDepth;
        _unsubscribers.Add(() =>
        {
          pair.Value.OnNewBigTrades -= onBigTrades;
          pair.Value.OnUpdateBigTrade -= onBigTrade;
          pair.Value.OnNewDepthData -= onDepth;
        });
      }
      Digits = maxDigits;
      // The default tick size follows the finest leg: with a maximum of 2 digits, TickSize is
      // 10^-2 = 0.01.
      TickSize = Math.Pow(10, -maxDigits);

      if (Settings.AutoTickSize)
      {
        var longSpreads = new Dictionary<string, PricePoint>();
        // Auto mode evaluates a second parse result over each leg's last price, converted by tick
        // size and point value. The edits to its names array are cumulative: the second evaluation
        // has '-' turned into '+', and the third has that plus '/' turned into '*'. Digits becomes
        // the most decimal places among the three results.
        var parseSpread = _parser.Parse(GetLowerFormula());
        foreach (var pair in _symbols)
        {
          var point = Settings.IsCalculationByPointValue ? pair.Value.GetTickMultiplier() : 1d;
          var symbolTickSize = pair.Value.TickSize;
          longSpreads.Add(pair.Key, new PricePoint
          {
            Time = DateTime.Now,
            Price = pair.Value.LastPrice * (decimal)symbolTickSize * (decimal)point
          });
        }

        var longPrice = _parser.Evaluate(parseSpread.GetNames(), longSpreads);
        for (var i = 0; i < parseSpread.GetNames().Length; i++)
        {
          parseSpread.GetNames()[i] = parseSpread.GetNames()[i].Replace('-', '+');
        }
        var shortPrice = _parser.Evaluate(parseSpread.GetNames(), longSpreads);
        for (var i = 0; i < parseSpread.GetNames().Length; i++)
        {
          parseSpread.GetNames()[i] = parseSpread.GetNames()[i].Replace('/', '*');
        }
        var costPrice = _parser.Evaluate(parseSpread.GetNames(), longSpreads);

        var digitsLong = GetDigits(Convert.ToDouble(longPrice.Price));
        var digitsShort = GetDigits(Convert.ToDouble(shortPrice.Price));
        var digitsCost = GetDigits(Convert.ToDouble(costPrice.Price));

        Digits = Math.Max(Math.Max(digitsLong, digitsShort), digitsCost);
        TickSize = Math.Pow(10, -Digits);
      }
      else
      {
        // With a custom tick size, Digits is its count of decimal places; for example, 0.25 gives
        // 2.
        TickSize = Settings.CustomTickSize;
        Digits = GetDigits(TickSize);
      }

      // The display format is a looked-up opening, one repetition of a looked-up piece per digit,
      // then a looked-up closing. ApplyTickSize rebuilds it the same way.
      SetDisplayFormat(EmbeddedStringLoader.Lookup(1805350898));
      for (var i = 0; i < Digits; i++)
      {
        SetDisplayFormat(GetDisplayFormat() + EmbeddedStringLoader.Lookup(1805328095));
      }
      SetDisplayFormat(GetDisplayFormat() + EmbeddedStringLoader.Lookup(1805330435));
      return true;
    }
    catch (Exception)
    {
      return false;
    }
  }

  /// <summary>
  /// Clearing IsLastPriceExisted stops Load from raising tick data. An exception from any detach
  /// action ends the loop before the list is cleared and is discarded.
  /// </summary>
  public void UnsubscribeAll()
  {
    try
    {
      IsLastPriceExisted = false;

      foreach (var unsubscribe in _unsubscribers)
      {
        unsubscribe();
      }
      _unsubscribers.Clear();
    }
    catch
    {
    }
  }

  /// <summary>
  /// Counts the digits after '.' in the invariant decimal text of the value. For example, 0.25
  /// gives "0.25" and 2, 0.001 gives 3, and 5.0 gives "5" and 0.
  /// </summary>
  private static int GetDigits(double value)
  {
    var strVal = Convert.ToDecimal(value).ToString(CultureInfo.InvariantCulture).Replace(',', '.');
    var res = 0;
    var pos = strVal.IndexOf('.');
    if (pos == -1)
    {
      return res;
    }
    res = strVal.Substring(pos + 1).Length;
    return res;
  }

  private void LoadDepthData(KeyValuePair<string, InstrumentFeed> pair)
  {
    var longPrices = new List<PricePoint>();
    var shortPrices = new List<PricePoint>();
    // The leg's flag from the parsed formula picks which book side feeds the long and short maps;
    // Short settings invert it. With the flag set, best ask goes to long and best bid to short;
    // otherwise the sides swap. Missing or zero prices are skipped.
    var bid = _instance.GetFlags()[pair.Key];
    if (Settings.Type == SpreadSettings.SpreadType.Short)
    {
      bid = !bid;
    }
    var point = Settings.IsCalculationByPointValue ? pair.Value.GetTickMultiplier() : 1d;

    if (bid)
    {
      if (pair.Value.Dom.BestAsk != null && pair.Value.Dom.BestAsk.price != 0)
      {
        longPrices.Add(new PricePoint
        {
          Price = Convert.ToDecimal(pair.Value.Dom.BestAsk.price * pair.Value.TickSize * point),
          Time = pair.Value.Dom.BestAsk.time
        });
      }
      if (pair.Value.Dom.BestBid != null && pair.Value.Dom.BestBid.price != 0)
      {
        shortPrices.Add(new PricePoint
        {
          Price = Convert.ToDecimal(pair.Value.Dom.BestBid.price * pair.Value.TickSize * point),
          Time = pair.Value.Dom.BestBid.time
        });
      }
    }
    else
    {
      if (pair.Value.Dom.BestBid != null && pair.Value.Dom.BestBid.price != 0)
      {
        longPrices.Add(new PricePoint
        {
          Price = Convert.ToDecimal(pair.Value.Dom.BestBid.price * pair.Value.TickSize * point),
          Time = pair.Value.Dom.BestBid.time
        });
      }
      if (pair.Value.Dom.BestAsk != null && pair.Value.Dom.BestAsk.price != 0)
      {
        shortPrices.Add(new PricePoint
        {
          Price = Convert.ToDecimal(pair.Value.Dom.BestAsk.price * pair.Value.TickSize * point),
          Time = pair.Value.Dom.BestAsk.time
        });
      }
    }

    Load(longPrices, pair, SpreadSettings.SpreadType.Long);
    Load(shortPrices, pair, SpreadSettings.SpreadType.Short);
  }

  private void LoadBigTradeData(BigTrade bigTrade, KeyValuePair<string, InstrumentFeed> pair)
  {
    LoadBigTradeData(new List<BigTrade>
    {
        bigTrade
    }, pair);
  }

  /// <summary>
  /// Every trade adds its first price to the trade-side list, and its last price too when it
  /// differs. It adds two quotes (previous and new) to each of the long and short lists, with sides
  /// chosen by the same flag rule as LoadDepthData.
  /// </summary>
  private void LoadBigTradeData(IEnumerable<BigTrade> bigTrades, KeyValuePair<string, InstrumentFeed> pair)
  {
    BigTrade bigTrade;
    var longPrices = new List<PricePoint>();
    var shortPrices = new List<PricePoint>();
    var costPrices = new List<PricePoint>();
    var bid = _instance.GetFlags()[pair.Key];
    if (Settings.Type == SpreadSettings.SpreadType.Short)
    {
      bid = !bid;
    }
    var point = Settings.IsCalculationByPointValue ? pair.Value.GetTickMultiplier() : 1d;
    foreach (var tr in bigTrades)
    {
      bigTrade = tr;
      costPrices.Add(new PricePoint
      {
        Time = bigTrade.Time,
        Price = Convert.ToDecimal(bigTrade.FirstPrice * pair.Value.TickSize * point)
      });
      if (bigTrade.LastPrice != bigTrade.FirstPrice)
        costPrices.Add(new PricePoint
        {
          Time = bigTrade.Time,
          Price = Convert.ToDecimal(bigTrade.LastPrice * pair.Value.TickSize * point)
        });

      if (bid)
      {
        longPrices.Add(new PricePoint { Time = bigTrade.Time, Price = Convert.ToDecimal(bigTrade.PrevAsk.Price * pair.Value.TickSize * point) });
        longPrices.Add(new PricePoint { Time = bigTrade.Time, Price = Convert.ToDecimal(bigTrade.NewAsk.Price * pair.Value.TickSize * point) });
        shortPrices.Add(new PricePoint { Time = bigTrade.Time, Price = Convert.ToDecimal(bigTrade.PrevBid.Price * pair.Value.TickSize * point) });
        shortPrices.Add(new PricePoint { Time = bigTrade.Time, Price = Convert.ToDecimal(bigTrade.NewBid.Price * pair.Value.TickSize * point) });
      }
      else
      {
        longPrices.Add(new PricePoint { Time = bigTrade.Time, Price = Convert.ToDecimal(bigTrade.PrevBid.Price * pair.Value.TickSize * point) });
        longPrices.Add(new PricePoint { Time = bigTrade.Time, Price = Convert.ToDecimal(bigTrade.NewBid.Price * pair.Value.TickSize * point) });
        shortPrices.Add(new PricePoint { Time = bigTrade.Time, Price = Convert.ToDecimal(bigTrade.PrevAsk.Price * pair.Value.TickSize * point) });
        shortPrices.Add(new PricePoint { Time = bigTrade.Time, Price = Convert.ToDecimal(bigTrade.NewAsk.Price * pair.Value.TickSize * point) });
      }
    }
    Load(longPrices, pair, SpreadSettings.SpreadType.Long);
    Load(shortPrices, pair, SpreadSettings.SpreadType.Short);
    Load(costPrices, pair, SpreadSettings.SpreadType.Tick);
  }

  /// <summary>
  /// Replays the day's ticks from all legs in time order. Each tick becomes a one-print trade whose
  /// quotes and prices all equal the tick price, so the long, short and trade maps all receive it.
  /// </summary>
  public void ProcessHistory(DateTime time)
  {
    var ticks = new List<TickCache>();
    foreach (var item in _symbols)
    {
      foreach (var tick in item.Value.GetTicksForDate(time))
      {
        var cache = new TickCache
        {
          Pair = item
        };
        cache.SetTick(tick);
        ticks.Add(cache);
      }
    }
    ticks = ticks.OrderBy(it => it.GetTick().Time).ToList();
    foreach (var tick in ticks)
    {
      var bigTrade = new BigTrade();
      bigTrade.Prints.Add(new Tick
      {
        Time = tick.GetTick().Time
      });
      bigTrade.LastPrice = bigTrade.FirstPrice = tick.GetTick().Price;
      bigTrade.PrevBid = new Tick
      {
        Price = tick.GetTick().Price,
        Volume = 1
      };
      bigTrade.NewAsk = bigTrade.NewBid = bigTrade.PrevAsk = bigTrade.PrevBid;
      LoadBigTradeData(new List<BigTrade> { bigTrade }, tick.Pair);
    }
  }

  /// <summary>
  /// The handlers in this method and the five after it use plain delegate += and -=, not the
  /// compare-exchange loop used for the completed and result handlers.
  /// </summary>
  public void AddTicksHandler(Action<List<Tick>> onLoadData)
  {
    _loadData += onLoadData;
  }

  public void RemoveTicksHandler(Action<List<Tick>> onLoadData)
  {
    _loadData -= onLoadData;
  }

  public void AddBidAskHandler(Action<int, int> onLoadData)
  {
    _loadLastBidAndAsk += onLoadData;
  }

  public void RemoveBidAskHandler(Action<int, int> onLoadData)
  {
    _loadLastBidAndAsk -= onLoadData;
  }

  public void AddTimeHandler(Action<DateTime> onLoadData)
  {
    _loadTickSize += onLoadData;
  }

  public void RemoveTimeHandler(Action<DateTime> onLoadData)
  {
    _loadTickSize -= onLoadData;
  }

  public void RaiseTime(DateTime time)
  {
    if (_loadTickSize != null)
    {
      _loadTickSize(time);
    }
  }

  /// <summary>
  /// Writes each incoming price into the map for its type and evaluates the formula over that same
  /// map. The Tick type and any type other than Long or Short share the trade map.
  /// </summary>
  private void Load(IEnumerable<PricePoint> glass,
      KeyValuePair<string, InstrumentFeed> pair, SpreadSettings.SpreadType type)
  {
    var dict = _tickSpreadInfos;
    if (type == SpreadSettings.SpreadType.Long)
    {
      dict = _longSpreadBidInfos;
    }
    if (type == SpreadSettings.SpreadType.Short)
    {
      dict = _shortSpreadsAskInfos;
    }
    var ticks = new List<Tick>();
    var bidChanged = false;
    foreach (var info in glass) // for each spread info
    {
      if (!_allPricesReceived)
      {
        if (!dict.ContainsKey(pair.Key))
        {
          dict.Add(pair.Key, info);
        }
        else
        {
          dict[pair.Key] = info;
        }
        // Readiness needs one entry per leg in the long and trade maps, and the short map's count
        // matching the long one's. The price that completes the set is evaluated in the same
        // iteration.
        if (_longSpreadBidInfos.Count == _symbols.Count // if saved all prices by all ranges
            && _longSpreadBidInfos.Count == _shortSpreadsAskInfos.Count
            && _tickSpreadInfos.Count == _symbols.Count)
        {
          _allPricesReceived = true;
        }
      }
      if (!_allPricesReceived) // if not all params filled continue
      {
        continue;
      }
      // else calc spread
      dict[pair.Key] = info;

      var spreadPrice = _parser.Evaluate(_instance.GetNames(), dict); // calculation
      // Converting to ticks rounds to the nearest integer: a spread of 1.2345 with TickSize 0.01
      // gives 123.45, which becomes 123. A zero result is not sent as a tick, but it still updates
      // Ask, Bid or Last.
      var tickVal = new Tick
      {
        Time = spreadPrice.Time,
        Price = Convert.ToInt32(Convert.ToDouble(spreadPrice.Price) / TickSize)
      };

      if (tickVal.Price != 0) // if not 0 then add
      {
        ticks.Add(tickVal);
      }
      if (type == SpreadSettings.SpreadType.Long)
      {
        Ask = tickVal.Price;
        bidChanged = true;
      }
      else if (type == SpreadSettings.SpreadType.Short)
      {
        Bid = tickVal.Price;
        bidChanged = true;
      }
      else
      {
        Last = tickVal.Price;
      }
    }

    // GENERAL settings send trade data, the others send the long side
    var isSendData = Settings.Type == SpreadSettings.SpreadType.General && type == SpreadSettings.SpreadType.Tick;
    if (Settings.Type != SpreadSettings.SpreadType.General && type == SpreadSettings.SpreadType.Long)
    {
      isSendData = true;
    }

    // Even after the latch is set, ticks reach _loadData only while IsLastPriceExisted is true.
    if (isSendData && ticks.Count != 0 && _loadData != null && IsLastPriceExisted)
    {
      _loadData(ticks);
    }

    // Fires whenever a long or short price was evaluated in this call, even when the value did not
    // change.
    if (bidChanged && _loadLastBidAndAsk != null) // if Bid and Ask not null and data changed
    {
      _loadLastBidAndAsk(Bid, Ask); // update Bid & Ask data
    }
  }

  /// <summary>
  /// In auto mode, digits are dropped until the given size spans fewer than 2000 ticks. For
  /// example, refresh 1 with TickSize 0.0001 gives 10000, so Digits drops to 3 and TickSize to
  /// 0.001, giving 1000 and stopping.
  /// </summary>
  public void ApplyTickSize(double refreshTickSize)
  {
    if (Settings.AutoTickSize)
    {
      //IF Size layer too big
      var count = refreshTickSize / TickSize;
      while (count >= 2000)
      {
        Digits--;
        TickSize = Math.Pow(10, -Digits);
        count = refreshTickSize / TickSize;
      }

      SetDisplayFormat(EmbeddedStringLoader.Lookup(1805350898));
      for (var i = 0; i < Digits; i++)
      {
        SetDisplayFormat(GetDisplayFormat() + EmbeddedStringLoader.Lookup(1805328095));
      }
      SetDisplayFormat(GetDisplayFormat() + EmbeddedStringLoader.Lookup(1805330435));
    }


    IsLastPriceExisted = true;
    //
    Settings.CustomTickSize = TickSize;
    Settings.AutoTickSize = false;
    //
    foreach (var pair in _symbols)
    {
      // Each leg is fed its book, then a synthetic trade at its last price, then its book again.
      // For the last leg, only the trade call fills the trade map and sets Load's latch. The
      // second book call then evaluates the long and short prices that were skipped earlier.
      LoadDepthData(pair);
      //
      var bigTrade = new BigTrade();
      bigTrade.Prints.Add(new Tick
      {
        Time = pair.Value.GetLastTradeDate()
      });
      bigTrade.LastPrice = bigTrade.FirstPrice = pair.Value.LastPrice;
      bigTrade.PrevBid = new Tick
      {
        Price = pair.Value.LastPrice,
        Volume = 1
      };
      bigTrade.NewAsk = bigTrade.NewBid = bigTrade.PrevAsk = bigTrade.PrevBid;
      //
      LoadBigTradeData(new List<BigTrade> { bigTrade }, pair);
      LoadDepthData(pair);
    }
  }

  public override string ToString()
  {
    // _instance may still be null here, so the parsed settings are read null-safely and contribute
    // nothing before TryInitialize.
    var text = GetFormula() + EmbeddedStringLoader.Lookup(1805381734) + _instance?.GetSettings()?.ToString() + EmbeddedStringLoader.Lookup(1805381743);
    if (Settings.IsCalculationByPointValue)
    {
      text += EmbeddedStringLoader.Lookup(1805381748);
    }
    text = text + EmbeddedStringLoader.Lookup(1805381701) + TickSize.ToString(EmbeddedStringLoader.Lookup(1805329917)) + EmbeddedStringLoader.Lookup(1805338434);
    return text;
  }

  /// <summary>
  /// Runs on a thread-pool thread; handlers added with AddResultHandler are called on that thread.
  /// </summary>
  private void OnBackgroundLoad(object state)
  {
    var result = TryInitialize();
    DelegateExtensions.SafeInvoke(_loadComplete, result, this);
  }

  #endregion
}
