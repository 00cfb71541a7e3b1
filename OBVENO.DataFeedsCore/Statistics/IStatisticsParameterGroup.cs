namespace OBVENO.DataFeedsCore.Statistics
{
	using System;

	/// <summary>
	/// One row of the statistics: its value over long round trips, short ones and all of them.
	/// </summary>
	public interface IStatisticsParameterGroup
	{
		string Name { get; }

		decimal Long { get; }

		decimal Short { get; }

		decimal Total { get; }

		/// <summary>The type the value is shown as (a count, a money value, a percent).</summary>
		Type Type { get; }
	}
}
