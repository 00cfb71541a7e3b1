using OBVENO.DataFeedsCore;

/// <summary>
/// The exchanges' working times as the local database registers them (WorkingTimeSource).
/// </summary>
internal interface IItemMarker : IItemCollection<WorkingTime>
{
}
