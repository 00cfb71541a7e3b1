/*
 * Three enums list Rithmic connection targets. Each member pairs a fixed integer value with a
 * DataAnnotations Display name and sort Order, and one member also carries a ComponentModel
 * Browsable flag. RithmicServerType holds every provider group. RenvaTiaServerType and
 * TstRithmicServerType each repeat a subset with the same member names and integer values, so an
 * integer cast between enums lands on the matching member. Order values keep each provider in its
 * own numeric band, from 10–60 for paper trading up to 1400–1445 for TradeFundrr, so a list sorted
 * by Order groups providers together, though several members share an Order with a neighbour.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Rithmic;

/// <summary>
/// Values are explicit and follow no declaration sequence, so code that stores or casts a server as
/// an int depends on these numbers and not on position. Reordering members changes nothing stored,
/// but renumbering does. No two members here share a value, so Enum.GetName and Enum.Parse
/// round-trip each member to its own name.
/// </summary>
public enum RithmicServerType {
    #region 
    
    [Display(Name = "Rithmic paper trading. Chicago Area", Order = 10)]
    RithmicPaperChicago = 2,

    [Display(Name = "Rithmic paper trading. Europe", Order = 20)]
    PaperParamsEurope = 6,
    
    [Display(Name = "Rithmic paper trading. Frankfurt", Order = 30)]
    PaperParamsFrankfurt = 20,
    
    [Display(Name = "Rithmic paper trading. Hong Kong", Order = 35)]
    PaperParamsHongKong = 70,
        
    [Display(Name = "Rithmic paper trading. Sydney", Order = 37)]
    PaperParamsSydney = 71,
        
    [Display(Name = "Rithmic paper trading. Singapore", Order = 40)]
    PaperParamsSingapore = 31,
    
    [Display(Name = "Rithmic paper trading. Tokyo", Order = 50)]
    PaperParamsTokyo = 32,
    
    /// <summary>
    /// Mumbai is declared before Seoul and Sao Paolo but sorts after them by Order, 55 against 50.
    /// It shares 55 with Satellite Link, and Seoul and Sao Paolo share 50 with Tokyo, so Order
    /// alone does not fix positions within those ties.
    /// </summary>
    [Display(Name = "Rithmic paper trading. Mumbai", Order = 55)]
    PaperParamsMumbai = 200,
    
    [Display(Name = "Rithmic paper trading. Seoul", Order = 50)]
    PaperParamsSeoul = 202,
    
    [Display(Name = "Rithmic paper trading. Sao Paolo", Order = 50)]
    PaperParamsSaoPaolo = 204,
    
    [Display(Name = "Rithmic paper trading. Satellite Link", Order = 55)]
    PaperParamsSatelliteLink = 206,
    
    [Display(Name = "Rithmic paper trading. Colo 75", Order = 60)]
    PaperParamsColo75 = 208,
    #endregion

    #region Rithmic
    /// <summary>
    /// Chicago Area and Aurora both use Order 110. The group's values (1, 9–16, 21, 25, 60, 61,
    /// 210, 212) are scattered, so value order, declaration order and Order each give a different
    /// sequence.
    /// </summary>
    [Display(Name = "Rithmic 01. Chicago Area", Order = 110)]
    Rithmic01 = 1,

    [Display(Name = "Rithmic 01. Aurora", Order = 110)]
    Rithmic01AuroraArea = 9,

    [Display(Name = "Rithmic 01. Europe", Order = 120)]
    Rithmic01Europe = 11,

    [Display(Name = "Rithmic 01. Frankfurt", Order = 130)]
    Rithmic01Frankfurt = 21,

    [Display(Name = "Rithmic 01. Hong Kong", Order = 135)]
    Rithmic01HongKong = 60,

    [Display(Name = "Rithmic 01. Sydney", Order = 137)]
    Rithmic01Sydney = 61,

    [Display(Name = "Rithmic 01. Singapore", Order = 140)]
    Rithmic01Singapore = 13,

    [Display(Name = "Rithmic 01. Tokyo", Order = 150)]
    Rithmic01Tokyo = 14,

    [Display(Name = "Rithmic 01. Sao Paolo", Order = 160)]
    Rithmic01SaoPaolo = 25,

    [Display(Name = "Rithmic 01. Mumbai", Order = 170)]
    Rithmic01Mumbai = 210,

   
    /// <summary>
    /// Order 150 equals Tokyo's, so sorted by Order Seoul sits beside Tokyo, ahead of Sao Paolo
    /// (160) and Mumbai (170), though it is declared after both.
    /// </summary>
    [Display(Name = "Rithmic 01. Seoul", Order = 150)]
    Rithmic01Seoul = 212,

    [Display(Name = "Rithmic 01. Colo 75", Order = 180)]
    Rithmic01Colo75 = 10,

    [Display(Name = "Rithmic 01. US East", Order = 190)]
    Rithmic01USEast = 15,

    [Display(Name = "Rithmic 01. US West", Order = 195)]
    Rithmic01USWest = 16,

    [Display(Name = "Rithmic 01. MDP3", Order = 197)]
    Rithmic01MDP3 = 12,

    #endregion

    #region TopstepTrader
    /// <summary>
    /// Values 3, 8, 17, 18, 19 and 35 in this group equal the members of TstRithmicServerType, so
    /// those six cast across by integer. The four with values 260–266 have no counterpart there.
    /// </summary>
    [Display(Name = "TopstepTrader. Chicago area", Order = 310)]
    TSTChicago = 3,

    [Display(Name = "TopstepTrader. Europe", Order = 320)]
    TSTEurope = 8,

    [Display(Name = "TopstepTrader. Frankfurt", Order = 330)]
    TSTFrankfurt = 17,

    [Display(Name = "TopstepTrader. Singapore", Order = 340)]
    TSTSingapore = 18,

    [Display(Name = "TopstepTrader. Tokyo", Order = 350)]
    TSTTokyo = 19,
    
    [Display(Name = "TopstepTrader. Sao Paolo", Order = 360)]
    TstParamsSaoPaolo = 35,
    
    
    /// <summary>
    /// Sao Paolo and the four members declared after it all use Order 360, so only declaration
    /// order or a secondary key separates them.
    /// </summary>
    [Display(Name = "TopstepTrader. Hong Kong", Order = 360)]
    TstParamsHongKong = 260,
        
    [Display(Name = "TopstepTrader. Mumbai", Order = 360)]
    TstParamsMumbai = 262,
        
    [Display(Name = "TopstepTrader. Seoul", Order = 360)]
    TstParamsSeoul = 264,
        
    [Display(Name = "TopstepTrader. Sydney", Order = 360)]
    TstParamsSydney = 266,

    #endregion

    #region MESCapital

    /// <summary>
    /// Frankfurt through Tokyo all use Order 430. Seoul's value 23 sits beside Singapore's 22,
    /// while the other late members take 223–226.
    /// </summary>
    [Display(Name = "Mes capital. Chicago area", Order = 410)]
    MESCapitalChicago = 4,

    [Display(Name = "Mes capital. Singapore", Order = 420)]
    MESCapitalSingapore = 22,

    [Display(Name = "Mes capital. Frankfurt", Order = 430)]
    MESCapitalFrankfurt = 223,
    
    [Display(Name = "Mes capital. Mumbai", Order = 430)]
    MESCapitalMumbai = 224,
    
    [Display(Name = "Mes capital. Sao Paolo", Order = 430)]
    MESCapitalSaoPaolo = 225,

    [Display(Name = "Mes capital. Seoul", Order = 430)]
    MESCapitalSeoul = 23,

    [Display(Name = "Mes capital. Tokyo", Order = 430)]
    MESCapitalTokyo = 226,
         

    #endregion
    
    #region speedup

    /// <summary>
    /// Every SpeedUp member uses Order 510. The Chicago member's Name has no location suffix,
    /// unlike the other three.
    /// </summary>
    [Display(Name = "SpeedUp", Order = 510)]
    SpeedUpChicagoArea = 33,
    
    [Display(Name = "SpeedUp. Mumbai", Order = 510)]
    SpeedUpMumbai = 230,
        
    [Display(Name = "SpeedUp. Sao Paolo", Order = 510)]
    SpeedUpSaoPaolo = 232,
        
    [Display(Name = "SpeedUp. Seoul", Order = 510)]
    SpeedUpSeoul = 234,
        

    #endregion

    #region UProfitTrader

    /// <summary>
    /// Orders 710–713 are distinct and rise in declaration order, so sorting keeps this group
    /// exactly as declared.
    /// </summary>
    [Display(Name = "UProfitTrader. Chicago Area", Order = 710)]
    UProfitTraderChicagoArea = 40,

    [Display(Name = "UProfitTrader. Mumbai", Order = 711)]
    UProfitTraderMumbai = 240,

    [Display(Name = "UProfitTrader. Sao Paolo", Order = 712)]
    UProfitTraderSaoPaolo = 242,

    [Display(Name = "UProfitTrader.Seoul", Order = 713)]
    UProfitTraderSeoul = 243,


    #endregion
    
    #region Test

    /// <summary>
    /// Test is 0, the default value of the enum, so an unassigned RithmicServerType field or
    /// default(RithmicServerType) reads as Test. Browsable(false) only affects consumers that
    /// honour BrowsableAttribute; Enum.GetValues still returns this member.
    /// </summary>
    [Browsable(false)]
    [Display(Name = "Test", Order = 910)]
    Test = 0,

    #endregion
    
    #region TheRenvaTia

    /// <summary>
    /// Orders 910 to 990 match the same members of RenvaTiaServerType, so both lists sort alike.
    /// The hidden Test entry also uses 910.
    /// </summary>
    [Display(Name = "TheRenvaTia. Chicago Area", Order = 910)]
    TheRenvaTiaChicago = 58,

    [Display(Name = "TheRenvaTia. Europe", Order = 920)]
    TheRenvaTiaEurope = 59,

    [Display(Name = "TheRenvaTia. Frankfurt", Order = 930)]
    TheRenvaTiaFrankfurt = 62,

    [Display(Name = "TheRenvaTia. Hong Kong", Order = 940)]
    TheRenvaTiaHongKong = 63,
    
    [Display(Name = "TheRenvaTia. Mumbai", Order = 950)]
    TheRenvaTiaMumbai = 64,
    
    [Display(Name = "TheRenvaTia. Sao Paolo", Order = 960)]
    TheRenvaTiaSaoPaolo = 65,

    [Display(Name = "TheRenvaTia. Singapore", Order = 970)]
    TheRenvaTiaSingapore = 66,

    /// <summary>
    /// Value 250 breaks the 58–68 run of this group, and Order 970 equals Singapore's.
    /// RenvaTiaServerType has no member with 250, so casting this value there yields an unnamed
    /// value for which Enum.IsDefined is false and ToString gives "250".
    /// </summary>
    [Display(Name = "TheRenvaTia. Seoul", Order = 970)]
    TheRenvaTiaSeoul = 250,

    [Display(Name = "TheRenvaTia. Sydney", Order = 980)]
    TheRenvaTiaSydney = 67,

    [Display(Name = "TheRenvaTia. Tokyo", Order = 990)]
    TheRenvaTiaTokyo = 68,

    #endregion

    #region Apex

    /// <summary>
    /// Values 700–709 step by 1 and Orders 1000–1090 step by 10, both in declaration order, so
    /// value, declaration and sort order agree for every Apex member.
    /// </summary>
    [Display(Name = "Apex. Chicago Area", Order = 1000)]
    ApexChicagoArea = 700,

    [Display(Name = "Apex. Europe", Order = 1010)]
    ApexEurope = 701,

    [Display(Name = "Apex. Frankfurt", Order = 1020)]
    ApexFrankfurt = 702,

    [Display(Name = "Apex. Hong Kong", Order = 1030)]
    ApexHongKong = 703,

    [Display(Name = "Apex. Mumbai", Order = 1040)]
    ApexMumbai = 704,

    [Display(Name = "Apex. Sao Paolo", Order = 1050)]
    ApexSaoPaolo = 705,

    [Display(Name = "Apex. Seoul", Order = 1060)]
    ApexSeoul = 706,

    [Display(Name = "Apex. Singapore", Order = 1070)]
    ApexSingapore = 707,

    [Display(Name = "Apex. Sydney", Order = 1080)]
    ApexSydney = 708,

    [Display(Name = "Apex. Tokyo", Order = 1090)]
    ApexTokyo = 709,

    #endregion
    
    #region Leeloo Trading

    [Display(Name = "Leeloo Trading. Chicago area", Order = 1310)]
    LeelooChicago = 803,

    [Display(Name = "Leeloo Trading. Europe", Order = 1320)]
    LeelooEurope = 808,

    [Display(Name = "Leeloo Trading. Frankfurt", Order = 1330)]
    LeelooFrankfurt = 810,

    /// <summary>
    /// Frankfurt, Hong Kong and Mumbai share Order 1330. Singapore and Sydney (1340) and Tokyo
    /// (1350) sort before Sao Paolo and Seoul (1360), though they are declared after them.
    /// </summary>
    [Display(Name = "Leeloo Trading. Hong Kong", Order = 1330)]
    LeelooHongKong = 820,
        
    [Display(Name = "Leeloo Trading. Mumbai", Order = 1330)]
    LeelooMumbai = 830,
    
    [Display(Name = "Leeloo Trading. Sao Paolo", Order = 1360)]
    LeelooSaoPaolo = 840,
        
    [Display(Name = "Leeloo Trading. Saoul", Order = 1360)]
    LeelooSeoul = 850,
        
    [Display(Name = "Leeloo Trading. Singapore", Order = 1340)]
    LeelooSingapore = 860,
        
    [Display(Name = "Leeloo Trading. Sydney", Order = 1340)]
    LeelooSydney = 870,
        
    [Display(Name = "Leeloo Trading. Tokyo", Order = 1350)]
    LeelooTokyo = 880,

    #endregion

    #region FundedFuturesNetwork

    /// <summary>
    /// Order 1360 equals Leeloo Sao Paolo and Seoul, so a sort by Order alone can place this member
    /// among the Leeloo entries. The other members use distinct Orders from 1365 to 1395 and even
    /// values from 902 to 916.
    /// </summary>
    [Display(Name = "FundedFuturesNetwork. Chicago area", Order = 1360)]
    FundedFuturesNetwork_Chicago_Area_connection_params = 900,

    [Display(Name = "FundedFuturesNetwork. Frankfurt", Order = 1365)]
    FundedFuturesNetwork_Frankfurt_connection_params = 902,

    [Display(Name = "FundedFuturesNetwork. Hong Kong", Order = 1370)]
    FundedFuturesNetwork_Hong_Kong_connection_params = 904,
        
    [Display(Name = "FundedFuturesNetwork. Mumbai", Order = 1375)]
    FundedFuturesNetwork_Mumbai_connection_params = 906,
        
    [Display(Name = "FundedFuturesNetwork. Sao Paolo", Order = 1380)]
    FundedFuturesNetwork_Sao_Paolo_connection_params = 908,
        
    [Display(Name = "FundedFuturesNetwork. Seoul", Order = 1385)]
    FundedFuturesNetwork_Seoul_connection_params = 910,
        
    [Display(Name = "FundedFuturesNetwork. Singapore", Order = 1390)]
    FundedFuturesNetwork_Singapore_connection_params = 912,
        
    [Display(Name = "FundedFuturesNetwork. Sydney", Order = 1393)]
    FundedFuturesNetwork_Sydney_connection_params = 914,
        
    [Display(Name = "FundedFuturesNetwork. Tokyo", Order = 1395)]
    FundedFuturesNetwork_Tokyo_connection_params = 916,

    #endregion

    #region TradeFundrr
        
    /// <summary>
    /// Orders 1400–1445 rise by 5 and are distinct. Values run 950–990 mostly in steps of 5, with
    /// 952 as the exception, so both sequences follow declaration order.
    /// </summary>
    [Display(Name = "TradeFundrr. Chicago Area", Order = 1400)]
    TradeFundrr_Chicago_Area_connection_params = 950,

    [Display(Name = "TradeFundrr. Europe", Order = 1405)]
    TradeFundrr_Europe_connection_params = 952,

    [Display(Name = "TradeFundrr. Frankfurt", Order = 1410)]
    TradeFundrr_Frankfurt_connection_params = 955,

    [Display(Name = "TradeFundrr. Hong Kong", Order = 1415)]
    TradeFundrr_Hong_Kong_connection_params = 960,
        
    [Display(Name = "TradeFundrr. Mumbai", Order = 1420)]
    TradeFundrr_Mumbai_connection_params = 965,
        
    [Display(Name = "TradeFundrr. Sao Paolo", Order = 1425)]
    TradeFundrr_Sao_Paolo_connection_params = 970,
        
    [Display(Name = "TradeFundrr. Seoul", Order = 1430)]
    TradeFundrr_Seoul_connection_params = 975,
        
    [Display(Name = "TradeFundrr. Singapore", Order = 1435)]
    TradeFundrr_Singapore_connection_params = 980,
        
    [Display(Name = "TradeFundrr. Sydney", Order = 1440)]
    TradeFundrr_Sydney_connection_params = 985,
        
    [Display(Name = "TradeFundrr. Tokyo", Order = 1445)]
    TradeFundrr_Tokyo_connection_params = 990,
        
    #endregion
}

/// <summary>
/// Seven paper members and nine TheRenvaTia members repeat the names, values and Display names of
/// RithmicServerType. For example, (RithmicServerType)(int)RenvaTiaServerType.TheRenvaTiaTokyo is
/// RithmicServerType.TheRenvaTiaTokyo, value 68. No member is 0, so default(RenvaTiaServerType) is
/// an unnamed value.
/// </summary>
public enum RenvaTiaServerType {
    #region PaperParams
    
    [Display(Name = "Rithmic paper trading. Chicago Area", Order = 10)]
    RithmicPaperChicago = 2,

    [Display(Name = "Rithmic paper trading. Europe", Order = 20)]
    PaperParamsEurope = 6,
    
    [Display(Name = "Rithmic paper trading. Frankfurt", Order = 30)]
    PaperParamsFrankfurt = 20,
    
    [Display(Name = "Rithmic paper trading. Hong Kong", Order = 35)]
    PaperParamsHongKong = 70,
        
    [Display(Name = "Rithmic paper trading. Sydney", Order = 37)]
    PaperParamsSydney = 71,
        
    [Display(Name = "Rithmic paper trading. Singapore", Order = 40)]
    PaperParamsSingapore = 31,
    
    [Display(Name = "Rithmic paper trading. Tokyo", Order = 50)]
    PaperParamsTokyo = 32,
    #endregion

    #region TheRenvaTia

    [Display(Name = "TheRenvaTia. Chicago Area", Order = 910)]
    TheRenvaTiaChicago = 58,

    [Display(Name = "TheRenvaTia. Europe", Order = 920)]
    TheRenvaTiaEurope = 59,

    [Display(Name = "TheRenvaTia. Frankfurt", Order = 930)]
    TheRenvaTiaFrankfurt = 62,

    [Display(Name = "TheRenvaTia. Hong Kong", Order = 940)]
    TheRenvaTiaHongKong = 63,
    
    [Display(Name = "TheRenvaTia. Mumbai", Order = 950)]
    TheRenvaTiaMumbai = 64,
    
    [Display(Name = "TheRenvaTia. Sao Paolo", Order = 960)]
    TheRenvaTiaSaoPaolo = 65,

    [Display(Name = "TheRenvaTia. Singapore", Order = 970)]
    TheRenvaTiaSingapore = 66,

    [Display(Name = "TheRenvaTia. Sydney", Order = 980)]
    TheRenvaTiaSydney = 67,

    [Display(Name = "TheRenvaTia. Tokyo", Order = 990)]
    TheRenvaTiaTokyo = 68,

    #endregion
}

/// <summary>
/// The six values match the TopstepTrader members of RithmicServerType, so an integer cast maps
/// each across. No member is 0, so default(TstRithmicServerType) is an unnamed value.
/// </summary>
public enum TstRithmicServerType {
    
    #region TopstepTrader
    [Display(Name = "TopstepTrader. Chicago area", Order = 310)]
    TSTChicago = 3,

    /// <summary>
    /// Europe, Frankfurt, Singapore and Tokyo set no Order, so DisplayAttribute.GetOrder() returns
    /// null for them and reading the Order property directly throws InvalidOperationException.
    /// Their names use "TST" where RithmicServerType uses "TopstepTrader.".
    /// </summary>
    [Display(Name = "TST Europe")]
    TSTEurope = 8,

    [Display(Name = "TST Frankfurt")]
    TSTFrankfurt = 17,

    [Display(Name = "TST Singapore")]
    TSTSingapore = 18,

    [Display(Name = "TST Tokyo")]
    TSTTokyo = 19,
    
    /// <summary>
    /// Sao Paolo repeats Order 360 and the Name of its RithmicServerType counterpart; only it and
    /// Chicago carry an Order in this enum.
    /// </summary>
    [Display(Name = "TopstepTrader. Sao Paolo", Order = 360)]
    TstParamsSaoPaolo = 35,
    

    #endregion
}
