/*
 * Execution instructions for an order; the values can be combined with bitwise OR.
 */
using System;

namespace BRARIVIA.Bitmex.Rest.Enums
{
	[Flags]
	internal enum OrderExecutionInstructions
    {
		ParticipateDoNotInitiate = 1,
		AllOrNone = 2,
        MarkPrice = 4,
        IndexPrice = 8,
        LastPrice = 16,
        /// <summary>
        /// Because each value is its own bit, Close combined with ReduceOnly is 32 | 64 = 96, and
        /// either flag can be tested with HasFlag or a bitwise AND.
        /// </summary>
        Close = 32,
        ReduceOnly = 64,
        Fixed = 128
    }
}
