namespace BRARIVIA.Core.Models;


/// <summary>
///     Rules that are used to establish ECN/destination IDs .
///     For all the SIP and direct feeds:
///     - If the ECN name contains spaces, trim the spaces
///     - If the ECN name has a dot within it by convention the name ends at the first “.”
///     - If the ECN name contains an apostrophe(') or an underscore(_) then remove all the subsequent characters starting
///     at
///     the apostrophe(‘)
///     For the SIP feeds only, for the following reasons, provide custom assigned ECN codes. Do not provide ECN codes for
///     the
///     following regional exchanges:
///     BSE, NSX, PHL, CBSX
///     If we receive trades or quotes from from non-intended destinations, drop these records.
/// </summary>
public enum EcnId
{
    /// <summary>
    ///     I.e. a normal “null” value.
    /// </summary>
    NONE,

    // From QCC\include\gendte.hpp and comparision chart

    // Ids only for Gle QCC TQA file and GetSymbolMasterData
    NASDAQ,
    /// <summary>
    /// Members have no explicit numbers, so inserting one shifts the value of every later member.
    /// </summary>
    NYSE,
    SIAC,
    ISI,
    ISLAND,
    ARCA,
    ADFN,

    // Ids used by ECN processor's FeedHandlers. Should be same as in comparision chart
    BATS,
    INCA,
    NYOB,
    MKXT,
    CME,
    ESSEX,
    CHIC,
    BRASS,
    BOS,
    SUMO,
    INET,
    BLZ,
    EDGX,
    CBOT,
    IPE,
    NYBOT,
    USFE,
    EUREX,
    EDGA,
    TSE,

    // Ids used by ECN processor's FeedHandlers and Gle QCC TQA file and GetSymbolMasterData
    AMEX,
    CBOE,
    PCX,
    BOX,
    ISE,
    PHX,

    // Ids used by Gle QCC TQA file and GetSymbolMasterData
    CMECBT,
    VSE,
    PENSON,
    OTC,
    NSE,
    /// <summary>
    /// MI stands for MEFF in the comparison chart.
    /// </summary>
    MI, //MEFF in the comparsion chart

    // Ids added after the comparisions chart was created.
    CHX,

    EDGE,
    BATX,
    BATY,
    EDGD, //Not in the comparison chart but is in the database.
    PHL,
    ARCX,

    // Ids added by QCC Dev so didnot show up in comparision chart.
    NTRF,

    // New IDs in Nov 2012
    IEX,

    // New IDs in Nov 2012
    PSX,

    // New IDs in Jun 2013
    BX,
    NSX
}
