using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

/// <summary>
/// Incremental data push
/// Calculation logic for incrementally updating market depth data
/// [Buy depth]
///  If there is no bid having price bid[0] in local snapshot, then insert the bid into snap first, and then compare the amount:
///
///  If the amount changes, then update the corresponsing amount of bid price in local snapshot.
///
///  If the amount is 0, then delete the bid price from the local snapshot.
///
///  If bid[0] is bigger than local best bid price, then insert bid[0] to local snapshot.
///
///  If bid[0] is smaller than local worst bid price:
///
///  If the speicified 'max-depth' is reached, then ignore this part of the incremental data ;
///
///  If the speicified 'max-depth' is not reached, then insert this bid price into snapshot.
///
/// [Sell depth]
///  If there is no the ask price ask[0] in local snapshot, then insert ask into snapshot first, then compare num:
///
///  If the amount changes，then update the corresponding amount of the price ask[0] in local snapshot.
///
///  If the amount becomes 0, then delete the ask price in local snapshot.
///
///  If ask[0] is smaller than worst ask price in local snapshot:
///
///  If the specified 'max-depth' is not reached, then insert the ask price into local snapshot.
///
///  If the specified 'max-depth' is reached, then ignore this part of incremental data.
/// </summary>
public class WsDomPush : WsInstrumentResponse
{
    /// <summary>
    /// Each element holds one book update, whether a full snapshot or an increment, applied by the
    /// rules above.
    /// </summary>
    [JsonProperty("data")] public DomInfo[] Dom { get; set; }
}
