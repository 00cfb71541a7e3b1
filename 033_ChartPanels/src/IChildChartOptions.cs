/// <summary>
/// Holds a settable parent chart id and a flag for whether the instrument may be changed.
/// </summary>
internal interface IChildChartOptions
{
	string ParentChartId { get; set; }

	bool AllowChangeInstrument { get; set; }
}
