#nullable disable

using System;

namespace BRARIVIA.Core;

/// <summary>
/// Tracks the position of the last seen trade for one contract, by both id and time.
/// </summary>
public interface ILastTradeContext
{
	/// <summary> Инструмент. </summary>
	Models.Contract Contract { get; }

	/// <summary> Идентификатор последней сделки </summary>
	long LastId { get; set; }

	/// <summary> Время последней сделки </summary>
	DateTime LastTime { get; set; }
}
