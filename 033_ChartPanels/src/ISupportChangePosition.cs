using OBVENO.DataFeedsCore;

/// <summary>
/// Sets a position's average price by hand, where its connector allows it.
/// </summary>
public interface ISupportChangePosition
{
	bool CanSetPositionAveragePrice(Position position);

	void SetPositionAveragePrice(Position position, decimal averagePrice);
}
