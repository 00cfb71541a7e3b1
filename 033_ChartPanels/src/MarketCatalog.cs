/*
 * Keeps a thread-safe table that maps integer market ids to CodeEntry records and answers lookups
 * by id, by Markets value and by code. The constructor fills the table once with fixed entries
 * whose text comes from EmbeddedStringLoader. After that, only FindMarket(Markets) grows the
 * table: when an id is missing, it inserts an entry named after the enum value and then raises
 * MarketChanged with that entry. The event is private, so subscribers register through
 * AddMarketChangedHandler and RemoveMarketChangedHandler. Nothing here removes or replaces an
 * entry once the constructor has finished, so an id keeps the first CodeEntry stored for it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using OBVENO.Types;

/// <summary>
/// Implements IMarketCatalog. Each instance owns its own table and its own event, so two instances
/// grow independently and notify only their own subscribers.
/// </summary>
internal sealed class MarketCatalog : IMarketCatalog
{
  /// <summary>
  /// Declared as IDictionary but must hold a ConcurrentDictionary, because FindMarket(Markets)
  /// casts it back to reach TryAdd. Assigning any other dictionary type here would make that cast
  /// throw InvalidCastException. Each key equals the first constructor argument of the CodeEntry
  /// stored under it, and the rest of the class relies on that match.
  /// </summary>
  private readonly IDictionary<int, CodeEntry> _models;

  /// <summary>
  /// The index initializer assigns through the dictionary's setter, so a repeated key would
  /// silently replace the earlier line instead of throwing. Keep every key unique and equal to the
  /// CodeEntry's first argument. Keys run from 1 to 168, with 41, 49 and 56 to 59 absent. For those
  /// ids, FindMarket(int) returns null and GetMarketName(int) returns the fallback, while
  /// FindMarket(Markets) creates an entry on demand. Several lines pass the same lookup key for
  /// both text arguments, so both fields of those entries come from a single string.
  /// </summary>
  public MarketCatalog() => _models = new ConcurrentDictionary<int, CodeEntry>
  {
    [1] = new CodeEntry(1, EmbeddedStringLoader.Lookup(1805365206), EmbeddedStringLoader.Lookup(1805365212)),
    [2] = new CodeEntry(2, EmbeddedStringLoader.Lookup(1805365179), EmbeddedStringLoader.Lookup(1805365121)),
    [3] = new CodeEntry(3, EmbeddedStringLoader.Lookup(1805363299), EmbeddedStringLoader.Lookup(1805363305)),
    [4] = new CodeEntry(4, EmbeddedStringLoader.Lookup(1805363264), EmbeddedStringLoader.Lookup(1805363276)),
    [5] = new CodeEntry(5, EmbeddedStringLoader.Lookup(1805342559), EmbeddedStringLoader.Lookup(1805363244)),
    [6] = new CodeEntry(6, EmbeddedStringLoader.Lookup(1805363257), EmbeddedStringLoader.Lookup(1805363208)),
    [7] = new CodeEntry(7, EmbeddedStringLoader.Lookup(1805363436), EmbeddedStringLoader.Lookup(1805363451)),
    [8] = new CodeEntry(8, EmbeddedStringLoader.Lookup(1805363413), EmbeddedStringLoader.Lookup(1805363363)),
    [9] = new CodeEntry(9, EmbeddedStringLoader.Lookup(1805363388), EmbeddedStringLoader.Lookup(1805363339)),
    [10] = new CodeEntry(10, EmbeddedStringLoader.Lookup(1805363561), EmbeddedStringLoader.Lookup(1805363575)),
    [11] = new CodeEntry(11, EmbeddedStringLoader.Lookup(1805363537), EmbeddedStringLoader.Lookup(1805363489)),
    [12] = new CodeEntry(12, EmbeddedStringLoader.Lookup(1805363512), EmbeddedStringLoader.Lookup(1805363457)),
    [13] = new CodeEntry(13, EmbeddedStringLoader.Lookup(1805363485), EmbeddedStringLoader.Lookup(1805363688)),
    [14] = new CodeEntry(14, EmbeddedStringLoader.Lookup(1805363661), EmbeddedStringLoader.Lookup(1805363672)),
    [15] = new CodeEntry(15, EmbeddedStringLoader.Lookup(1805363630), EmbeddedStringLoader.Lookup(1805363641)),
    [16] = new CodeEntry(16, EmbeddedStringLoader.Lookup(1805363809), EmbeddedStringLoader.Lookup(1805363823)),
    [17] = new CodeEntry(17, EmbeddedStringLoader.Lookup(1805363794), EmbeddedStringLoader.Lookup(1805363800)),
    [18] = new CodeEntry(18, EmbeddedStringLoader.Lookup(1805363770), EmbeddedStringLoader.Lookup(1805363713)),
    [19] = new CodeEntry(19, EmbeddedStringLoader.Lookup(1805363945), EmbeddedStringLoader.Lookup(1805363956)),
    [20] = new CodeEntry(20, EmbeddedStringLoader.Lookup(1805363934), EmbeddedStringLoader.Lookup(1805363877)),
    [21] = new CodeEntry(21, EmbeddedStringLoader.Lookup(1805363851), EmbeddedStringLoader.Lookup(1805363862)),
    [22] = new CodeEntry(22, EmbeddedStringLoader.Lookup(1805364084), EmbeddedStringLoader.Lookup(1805364033)),
    [23] = new CodeEntry(23, EmbeddedStringLoader.Lookup(1805364017), EmbeddedStringLoader.Lookup(1805364030)),
    [24] = new CodeEntry(24, EmbeddedStringLoader.Lookup(1805363993), EmbeddedStringLoader.Lookup(1805364200)),
    [25] = new CodeEntry(25, EmbeddedStringLoader.Lookup(1805364172), EmbeddedStringLoader.Lookup(1805364187)),
    [26] = new CodeEntry(26, EmbeddedStringLoader.Lookup(1805364143), EmbeddedStringLoader.Lookup(1805364154)),
    [27] = new CodeEntry(27, EmbeddedStringLoader.Lookup(1805364110), EmbeddedStringLoader.Lookup(1805364110)),
    [28] = new CodeEntry(28, EmbeddedStringLoader.Lookup(1805364116), EmbeddedStringLoader.Lookup(1805362274)),
    [29] = new CodeEntry(29, EmbeddedStringLoader.Lookup(1805362292), EmbeddedStringLoader.Lookup(1805362245)),
    [30] = new CodeEntry(30, EmbeddedStringLoader.Lookup(1805348902), EmbeddedStringLoader.Lookup(1805362220)),
    [31] = new CodeEntry(31, EmbeddedStringLoader.Lookup(1805362185), EmbeddedStringLoader.Lookup(1805362198)),
    [32] = new CodeEntry(32, EmbeddedStringLoader.Lookup(1805362409), EmbeddedStringLoader.Lookup(1805362423)),
    [33] = new CodeEntry(33, EmbeddedStringLoader.Lookup(1805362387), EmbeddedStringLoader.Lookup(1805362399)),
    [34] = new CodeEntry(34, EmbeddedStringLoader.Lookup(1805350827), EmbeddedStringLoader.Lookup(1805350853)),
    [35] = new CodeEntry(35, EmbeddedStringLoader.Lookup(1805362364), EmbeddedStringLoader.Lookup(1805362314)),
    [36] = new CodeEntry(36, EmbeddedStringLoader.Lookup(1805350804), EmbeddedStringLoader.Lookup(1805350833)),
    [37] = new CodeEntry(37, EmbeddedStringLoader.Lookup(1805348985), EmbeddedStringLoader.Lookup(1805362539)),
    [38] = new CodeEntry(38, EmbeddedStringLoader.Lookup(1805362505), EmbeddedStringLoader.Lookup(1805362517)),
    [39] = new CodeEntry(39, EmbeddedStringLoader.Lookup(1805362441), EmbeddedStringLoader.Lookup(1805362453)),
    [40] = new CodeEntry(40, EmbeddedStringLoader.Lookup(1805362665), EmbeddedStringLoader.Lookup(1805362682)),
    [42] = new CodeEntry(42, EmbeddedStringLoader.Lookup(1805362645), EmbeddedStringLoader.Lookup(1805362596)),
    [43] = new CodeEntry(43, EmbeddedStringLoader.Lookup(1805362586), EmbeddedStringLoader.Lookup(1805362788)),
    [44] = new CodeEntry(44, EmbeddedStringLoader.Lookup(1805362783), EmbeddedStringLoader.Lookup(1805362730)),
    [45] = new CodeEntry(45, EmbeddedStringLoader.Lookup(1805362688), EmbeddedStringLoader.Lookup(1805362704)),
    [46] = new CodeEntry(46, EmbeddedStringLoader.Lookup(1805362891), EmbeddedStringLoader.Lookup(1805362900)),
    [47] = new CodeEntry(47, EmbeddedStringLoader.Lookup(1805362861), EmbeddedStringLoader.Lookup(1805350833)),
    [48] = new CodeEntry(48, EmbeddedStringLoader.Lookup(1805362877), EmbeddedStringLoader.Lookup(1805362829)),
    [50] = new CodeEntry(50, EmbeddedStringLoader.Lookup(1805363013), EmbeddedStringLoader.Lookup(1805363027)),
    [51] = new CodeEntry(51, EmbeddedStringLoader.Lookup(1805362988), EmbeddedStringLoader.Lookup(1805363002)),
    [52] = new CodeEntry(52, EmbeddedStringLoader.Lookup(1805362964), EmbeddedStringLoader.Lookup(1805363170)),
    [53] = new CodeEntry(53, EmbeddedStringLoader.Lookup(1805363138), EmbeddedStringLoader.Lookup(1805363144)),
    [54] = new CodeEntry(54, EmbeddedStringLoader.Lookup(1805363114), EmbeddedStringLoader.Lookup(1805363126)),
    [55] = new CodeEntry(55, EmbeddedStringLoader.Lookup(1805361262), EmbeddedStringLoader.Lookup(1805361271)),
    [60] = new CodeEntry(60, EmbeddedStringLoader.Lookup(1805361231), EmbeddedStringLoader.Lookup(1805361242)),
    [61] = new CodeEntry(61, EmbeddedStringLoader.Lookup(1805361211), EmbeddedStringLoader.Lookup(1805361159)),
    [62] = new CodeEntry(62, EmbeddedStringLoader.Lookup(1805361344), EmbeddedStringLoader.Lookup(1805361358)),
    [63] = new CodeEntry(63, EmbeddedStringLoader.Lookup(1805361323), EmbeddedStringLoader.Lookup(1805361335)),
    [64] = new CodeEntry(64, EmbeddedStringLoader.Lookup(1805361521), EmbeddedStringLoader.Lookup(1805361533)),
    [65] = new CodeEntry(65, EmbeddedStringLoader.Lookup(1805361442), EmbeddedStringLoader.Lookup(1805361448)),
    [66] = new CodeEntry(66, EmbeddedStringLoader.Lookup(1805361416), EmbeddedStringLoader.Lookup(1805361430)),
    [67] = new CodeEntry(67, EmbeddedStringLoader.Lookup(1805361603), EmbeddedStringLoader.Lookup(1805361609)),
    [68] = new CodeEntry(68, EmbeddedStringLoader.Lookup(1805361593), EmbeddedStringLoader.Lookup(1805361541)),
    [69] = new CodeEntry(69, EmbeddedStringLoader.Lookup(1805361565), EmbeddedStringLoader.Lookup(1805361768)),
    [70] = new CodeEntry(70, EmbeddedStringLoader.Lookup(1805361737), EmbeddedStringLoader.Lookup(1805361749)),
    [71] = new CodeEntry(71, EmbeddedStringLoader.Lookup(1805361686), EmbeddedStringLoader.Lookup(1805361890)),
    [72] = new CodeEntry(72, EmbeddedStringLoader.Lookup(1805361913), EmbeddedStringLoader.Lookup(1805361867)),
    [73] = new CodeEntry(73, EmbeddedStringLoader.Lookup(1805361829), EmbeddedStringLoader.Lookup(1805361844)),
    [74] = new CodeEntry(74, EmbeddedStringLoader.Lookup(1805361808), EmbeddedStringLoader.Lookup(1805361823)),
    [75] = new CodeEntry(75, EmbeddedStringLoader.Lookup(1805362043), EmbeddedStringLoader.Lookup(1805361985)),
    [76] = new CodeEntry(76, EmbeddedStringLoader.Lookup(1805361953), EmbeddedStringLoader.Lookup(1805361964)),
    [77] = new CodeEntry(77, EmbeddedStringLoader.Lookup(1805361941), EmbeddedStringLoader.Lookup(1805362144)),
    [78] = new CodeEntry(78, EmbeddedStringLoader.Lookup(1805362120), EmbeddedStringLoader.Lookup(1805362138)),
    [79] = new CodeEntry(79, EmbeddedStringLoader.Lookup(1805362092), EmbeddedStringLoader.Lookup(1805362104)),
    [80] = new CodeEntry(80, EmbeddedStringLoader.Lookup(1805360225), EmbeddedStringLoader.Lookup(1805363339)),
    [81] = new CodeEntry(81, EmbeddedStringLoader.Lookup(1805360239), EmbeddedStringLoader.Lookup(1805360245)),
    [82] = new CodeEntry(82, EmbeddedStringLoader.Lookup(1805360208), EmbeddedStringLoader.Lookup(1805360220)),
    [83] = new CodeEntry(83, EmbeddedStringLoader.Lookup(1805360189), EmbeddedStringLoader.Lookup(1805360137)),
    [84] = new CodeEntry(84, EmbeddedStringLoader.Lookup(1805360370), EmbeddedStringLoader.Lookup(1805360377)),
    [85] = new CodeEntry(85, EmbeddedStringLoader.Lookup(1805360288), EmbeddedStringLoader.Lookup(1805360303)),
    [86] = new CodeEntry(86, EmbeddedStringLoader.Lookup(1805360280), EmbeddedStringLoader.Lookup(1805360487)),
    [87] = new CodeEntry(87, EmbeddedStringLoader.Lookup(1805360468), EmbeddedStringLoader.Lookup(1805360419)),
    [88] = new CodeEntry(88, EmbeddedStringLoader.Lookup(1805360389), EmbeddedStringLoader.Lookup(1805360400)),
    [89] = new CodeEntry(89, EmbeddedStringLoader.Lookup(1805360578), EmbeddedStringLoader.Lookup(1805360585)),
    [90] = new CodeEntry(90, EmbeddedStringLoader.Lookup(1805360567), EmbeddedStringLoader.Lookup(1805360519)),
    [91] = new CodeEntry(91, EmbeddedStringLoader.Lookup(1805360739), EmbeddedStringLoader.Lookup(1805360755)),
    [92] = new CodeEntry(92, EmbeddedStringLoader.Lookup(1805360734), EmbeddedStringLoader.Lookup(1805360687)),
    [93] = new CodeEntry(93, EmbeddedStringLoader.Lookup(1805360660), EmbeddedStringLoader.Lookup(1805360869)),
    [94] = new CodeEntry(94, EmbeddedStringLoader.Lookup(1805360802), EmbeddedStringLoader.Lookup(1805360816)),
    [95] = new CodeEntry(95, EmbeddedStringLoader.Lookup(1805361003), EmbeddedStringLoader.Lookup(1805361018)),
    [96] = new CodeEntry(96, EmbeddedStringLoader.Lookup(1805360947), EmbeddedStringLoader.Lookup(1805360899)),
    [97] = new CodeEntry(97, EmbeddedStringLoader.Lookup(1805361127), EmbeddedStringLoader.Lookup(1805361140)),
    [98] = new CodeEntry(98, EmbeddedStringLoader.Lookup(1805361109), EmbeddedStringLoader.Lookup(1805361066)),
    [99] = new CodeEntry(99, EmbeddedStringLoader.Lookup(1805361035), EmbeddedStringLoader.Lookup(1805361051)),
    [100] = new CodeEntry(100, EmbeddedStringLoader.Lookup(1805359171), EmbeddedStringLoader.Lookup(1805359181)),
    [101] = new CodeEntry(101, EmbeddedStringLoader.Lookup(1805359158), EmbeddedStringLoader.Lookup(1805359109)),
    [102] = new CodeEntry(102, EmbeddedStringLoader.Lookup(1805359129), EmbeddedStringLoader.Lookup(1805359340)),
    [103] = new CodeEntry(103, EmbeddedStringLoader.Lookup(1805359297), EmbeddedStringLoader.Lookup(1805359316)),
    [104] = new CodeEntry(104, EmbeddedStringLoader.Lookup(1805359272), EmbeddedStringLoader.Lookup(1805359290)),
    [105] = new CodeEntry(105, EmbeddedStringLoader.Lookup(1805359258), EmbeddedStringLoader.Lookup(1805359466)),
    [106] = new CodeEntry(106, EmbeddedStringLoader.Lookup(1805359432), EmbeddedStringLoader.Lookup(1805359455)),
    [107] = new CodeEntry(107, EmbeddedStringLoader.Lookup(1805359360), EmbeddedStringLoader.Lookup(1805359378)),
    [108] = new CodeEntry(108, EmbeddedStringLoader.Lookup(1805359602), EmbeddedStringLoader.Lookup(1805359554)),
    [109] = new CodeEntry(109, EmbeddedStringLoader.Lookup(1805359523), EmbeddedStringLoader.Lookup(1805359539)),
    [110] = new CodeEntry(110, EmbeddedStringLoader.Lookup(1805359508), EmbeddedStringLoader.Lookup(1805359718)),
    [111] = new CodeEntry(111, EmbeddedStringLoader.Lookup(1805359693), EmbeddedStringLoader.Lookup(1805359708)),
    [112] = new CodeEntry(112, EmbeddedStringLoader.Lookup(1805359622), EmbeddedStringLoader.Lookup(1805359638)),
    [113] = new CodeEntry(113, EmbeddedStringLoader.Lookup(1805359810), EmbeddedStringLoader.Lookup(1805359826)),
    [114] = new CodeEntry(114, EmbeddedStringLoader.Lookup(1805359801), EmbeddedStringLoader.Lookup(1805359755)),
    [115] = new CodeEntry(115, EmbeddedStringLoader.Lookup(1805359984), EmbeddedStringLoader.Lookup(1805359938)),
    [116] = new CodeEntry(116, EmbeddedStringLoader.Lookup(1805359960), EmbeddedStringLoader.Lookup(1805359910)),
    [117] = new CodeEntry(117, EmbeddedStringLoader.Lookup(1805359928), EmbeddedStringLoader.Lookup(1805359879)),
    [118] = new CodeEntry(118, EmbeddedStringLoader.Lookup(1805360113), EmbeddedStringLoader.Lookup(1805360124)),
    [119] = new CodeEntry(119, EmbeddedStringLoader.Lookup(1805360035), EmbeddedStringLoader.Lookup(1805360047)),
    [120] = new CodeEntry(120, EmbeddedStringLoader.Lookup(1805360030), EmbeddedStringLoader.Lookup(1805358186)),
    [121] = new CodeEntry(121, EmbeddedStringLoader.Lookup(1805358147), EmbeddedStringLoader.Lookup(1805358156)),
    [122] = new CodeEntry(122, EmbeddedStringLoader.Lookup(1805358130), EmbeddedStringLoader.Lookup(1805358142)),
    [123] = new CodeEntry(123, EmbeddedStringLoader.Lookup(1805358093), EmbeddedStringLoader.Lookup(1805358105)),
    [124] = new CodeEntry(124, EmbeddedStringLoader.Lookup(1805358316), EmbeddedStringLoader.Lookup(1805358330)),
    [125] = new CodeEntry(125, EmbeddedStringLoader.Lookup(1805358283), EmbeddedStringLoader.Lookup(1805358292)),
    [126] = new CodeEntry(126, EmbeddedStringLoader.Lookup(1805358267), EmbeddedStringLoader.Lookup(1805358212)),
    [127] = new CodeEntry(127, EmbeddedStringLoader.Lookup(1805358445), EmbeddedStringLoader.Lookup(1805358462)),
    [128] = new CodeEntry(128, EmbeddedStringLoader.Lookup(1805358429), EmbeddedStringLoader.Lookup(1805358382)),
    [129] = new CodeEntry(129, EmbeddedStringLoader.Lookup(1805358346), EmbeddedStringLoader.Lookup(1805358357)),
    [130] = new CodeEntry(130, EmbeddedStringLoader.Lookup(1805358591), EmbeddedStringLoader.Lookup(1805358543)),
    [131] = new CodeEntry(131, EmbeddedStringLoader.Lookup(1805358517), EmbeddedStringLoader.Lookup(1805358471)),
    [132] = new CodeEntry(132, EmbeddedStringLoader.Lookup(1805358701), EmbeddedStringLoader.Lookup(1805358717)),
    [133] = new CodeEntry(133, EmbeddedStringLoader.Lookup(1805358677), EmbeddedStringLoader.Lookup(1805358630)),
    [134] = new CodeEntry(134, EmbeddedStringLoader.Lookup(1805358651), EmbeddedStringLoader.Lookup(1805358598)),
    [135] = new CodeEntry(135, EmbeddedStringLoader.Lookup(1805358621), EmbeddedStringLoader.Lookup(1805358825)),
    [136] = new CodeEntry(136, EmbeddedStringLoader.Lookup(1805358763), EmbeddedStringLoader.Lookup(1805358775)),
    [137] = new CodeEntry(137, EmbeddedStringLoader.Lookup(1805358944), EmbeddedStringLoader.Lookup(1805358959)),
    [138] = new CodeEntry(138, EmbeddedStringLoader.Lookup(1805358940), EmbeddedStringLoader.Lookup(1805358940)),
    [139] = new CodeEntry(139, EmbeddedStringLoader.Lookup(1805358890), EmbeddedStringLoader.Lookup(1805358890)),
    [140] = new CodeEntry(140, EmbeddedStringLoader.Lookup(1805358903), EmbeddedStringLoader.Lookup(1805358903)),
    [141] = new CodeEntry(141, EmbeddedStringLoader.Lookup(1805358850), EmbeddedStringLoader.Lookup(1805358850)),
    [142] = new CodeEntry(142, EmbeddedStringLoader.Lookup(1805358857), EmbeddedStringLoader.Lookup(1805358868)),
    [143] = new CodeEntry(143, EmbeddedStringLoader.Lookup(1805359078), EmbeddedStringLoader.Lookup(1805359078)),
    [144] = new CodeEntry(144, EmbeddedStringLoader.Lookup(1805359085), EmbeddedStringLoader.Lookup(1805359085)),
    [145] = new CodeEntry(145, EmbeddedStringLoader.Lookup(1805359096), EmbeddedStringLoader.Lookup(1805359096)),
    [146] = new CodeEntry(146, EmbeddedStringLoader.Lookup(1805359044), EmbeddedStringLoader.Lookup(1805359044)),
    [147] = new CodeEntry(147, EmbeddedStringLoader.Lookup(1805359059), EmbeddedStringLoader.Lookup(1805359059)),
    [148] = new CodeEntry(148, EmbeddedStringLoader.Lookup(1805359071), EmbeddedStringLoader.Lookup(1805359071)),
    [149] = new CodeEntry(149, EmbeddedStringLoader.Lookup(1805359013), EmbeddedStringLoader.Lookup(1805359013)),
    [150] = new CodeEntry(150, EmbeddedStringLoader.Lookup(1805359024), EmbeddedStringLoader.Lookup(1805359024)),
    [151] = new CodeEntry(151, EmbeddedStringLoader.Lookup(1805359039), EmbeddedStringLoader.Lookup(1805359039)),
    [152] = new CodeEntry(152, EmbeddedStringLoader.Lookup(1805358981), EmbeddedStringLoader.Lookup(1805358981)),
    [153] = new CodeEntry(153, EmbeddedStringLoader.Lookup(1805358995), EmbeddedStringLoader.Lookup(1805358995)),
    [154] = new CodeEntry(154, EmbeddedStringLoader.Lookup(1805359007), EmbeddedStringLoader.Lookup(1805359007)),
    [155] = new CodeEntry(155, EmbeddedStringLoader.Lookup(1805357162), EmbeddedStringLoader.Lookup(1805357162)),
    [156] = new CodeEntry(156, EmbeddedStringLoader.Lookup(1805357168), EmbeddedStringLoader.Lookup(1805357168)),
    [157] = new CodeEntry(157, EmbeddedStringLoader.Lookup(1805357182), EmbeddedStringLoader.Lookup(1805357182)),
    [158] = new CodeEntry(158, EmbeddedStringLoader.Lookup(1805357131), EmbeddedStringLoader.Lookup(1805357131)),
    [159] = new CodeEntry(159, EmbeddedStringLoader.Lookup(1805357137), EmbeddedStringLoader.Lookup(1805357137)),
    [160] = new CodeEntry(160, EmbeddedStringLoader.Lookup(1805357090), EmbeddedStringLoader.Lookup(1805357090)),
    [161] = new CodeEntry(161, EmbeddedStringLoader.Lookup(1805357096), EmbeddedStringLoader.Lookup(1805357096)),
    [162] = new CodeEntry(162, EmbeddedStringLoader.Lookup(1805357105), EmbeddedStringLoader.Lookup(1805357105)),
    [163] = new CodeEntry(163, EmbeddedStringLoader.Lookup(1805357116), EmbeddedStringLoader.Lookup(1805357116)),
    [164] = new CodeEntry(164, EmbeddedStringLoader.Lookup(1805357067), EmbeddedStringLoader.Lookup(1805357067)),
    [165] = new CodeEntry(165, EmbeddedStringLoader.Lookup(1805357078), EmbeddedStringLoader.Lookup(1805357078)),
    [166] = new CodeEntry(166, EmbeddedStringLoader.Lookup(1805357085), EmbeddedStringLoader.Lookup(1805357085)),
    [167] = new CodeEntry(167, EmbeddedStringLoader.Lookup(1805357291), EmbeddedStringLoader.Lookup(1805357291)),
    [168] = new CodeEntry(168, EmbeddedStringLoader.Lookup(1805357302), EmbeddedStringLoader.Lookup(1805357302))
  };

  /// <summary>
  /// Private, so code outside the class can subscribe only through the two methods below. The only
  /// place that raises it is FindMarket(Markets), right after a new id has been stored.
  /// </summary>
  private event EventHandler<TimeFrameContextEventArgs> MarketChanged;

  /// <summary>
  /// Combines the handler into the event's delegate. Adding the same handler twice makes it run
  /// twice each time the event is raised.
  /// </summary>
  public void AddMarketChangedHandler(EventHandler<TimeFrameContextEventArgs> handler) => MarketChanged += handler;

  /// <summary>
  /// Removes one subscription of the handler. Removing a handler that was never added leaves the
  /// event unchanged and does not throw.
  /// </summary>
  public void RemoveMarketChangedHandler(EventHandler<TimeFrameContextEventArgs> handler) => MarketChanged -= handler;

  /// <summary>
  /// Hands out the dictionary's values in no particular order, so callers should not expect
  /// ascending ids. Entries that FindMarket(Markets) added before the call appear alongside the
  /// seeded ones.
  /// </summary>
  public IEnumerable<CodeEntry> GetMarkets() => _models.Values;

  /// <summary>
  /// A missing id neither throws nor adds an entry. It falls through to the fallback lookup below,
  /// so callers get a string without needing a null check of their own.
  /// </summary>
  public string GetMarketName(int id)
  {
    // TryGetValue checks and reads in one call, so an insert running at the same time in
    // FindMarket(Markets) cannot come between the check and the read.
    if (_models.TryGetValue(id, out CodeEntry entry))
      return entry.Code;
    // Returned for every id the table lacks. That includes ids a later FindMarket(Markets) call
    // would insert, so the result for such an id changes once it is added.
    return EmbeddedStringLoader.Lookup(1805357308);
  }

  /// <summary>
  /// Goes through FindMarket(Markets), which yields an entry on every path, so this overload does
  /// not dereference null. For an id not yet in the table, it inserts an entry, raises
  /// MarketChanged and returns market.ToString(). A name lookup by enum can therefore change the
  /// catalog as a side effect, unlike GetMarketName(int).
  /// </summary>
  public string GetMarketName(Markets market) => FindMarket(market).Code;

  /// <summary>
  /// Scans the pairs one by one, comparing Code with ordinal string equality, so the cost grows
  /// with the size of the table. If nothing matches, FirstOrDefault yields a default KeyValuePair
  /// whose Key is 0. No seeded entry uses 0, so 0 means not found, unless a Markets value equal to
  /// 0 has been added through FindMarket. If several entries share a Code, the key returned depends
  /// on the dictionary's enumeration order.
  /// </summary>
  public int GetMarketId(string code) => _models.FirstOrDefault(q => q.Value.Code == code).Key;

  /// <summary>
  /// A pure lookup: it returns null for a missing id and never inserts, so callers must check the
  /// result. Use FindMarket(Markets) instead when a missing id should be created.
  /// </summary>
  public CodeEntry FindMarket(int id)
  {
    if (_models.TryGetValue(id, out CodeEntry entry))
      return entry;
    return null;
  }

  /// <summary>
  /// Turns the enum into its integer id and returns the stored entry if there is one. Otherwise it
  /// builds an entry from the enum's name. Every path returns a non-null entry.
  /// </summary>
  public CodeEntry FindMarket(Markets market) // Not all market types exist, so add them as needed.
  {
    // The enum's underlying integer is the key. A Markets value of 5 resolves to the seeded entry
    // at key 5, and its enum name is never used. The name matters only for ids outside the seeded
    // set.
    var id = (int)market;
    // Fast path: an id already present returns without allocating a new entry or raising the
    // event.
    if (_models.TryGetValue(id, out CodeEntry existing))
      return existing;

    // Enum.ToString gives the member name for a defined value. For a value with no named member,
    // for example (Markets)200 if no member has that value, it gives the digits "200". Whichever
    // string results becomes both text fields of the new entry.
    var codeString = market.ToString();
    // Both text arguments get the same string, so GetMarketName(Markets) returns that name and
    // GetMarketId(name) finds this id, whichever field Code reads. The entry is built before the
    // insert attempt and is discarded if another caller wins the race.
    var entry = new CodeEntry(id, codeString, codeString);
    // If another caller stored this id first, TryAdd keeps that entry, which is then returned
    // without raising the event; unlike the indexer, it never overwrites.
    if (!((ConcurrentDictionary<int, CodeEntry>)_models).TryAdd(id, entry))
      return _models[id];

    // Raised only after TryAdd has succeeded, so subscribers receive an entry that is already in
    // the table. Since nothing removes entries, each id raises the event at most once per
    // instance. Handlers run synchronously on the calling thread before this method returns. When
    // no handler is attached, the null-conditional call skips the raise.
    MarketChanged?.Invoke(this, new TimeFrameContextEventArgs(entry));

    // Returns the same object that is now stored, so later lookups of this id by either overload
    // return this instance.
    return entry;
  }
}
