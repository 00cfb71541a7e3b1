/// <summary>
/// What one candle event did to a request (VolumeCandleAggregator.ProcessEvent): history goes on, history is
/// complete (the connector publishes the snapshot), a live candle changed (the connector publishes it).
/// </summary>
[System.Flags]
internal enum CandleUpdateFlags
{
	NeedContinue = 1,
	NeedComplete = 2,
	Snapshot = NeedComplete,
	NeedUpdate = 4,
	NewCandle = NeedUpdate,
}
