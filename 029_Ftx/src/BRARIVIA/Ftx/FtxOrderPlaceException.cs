/*
 * Signals a failed order placement; it carries the order concerned and appends that order to its
 * string form.
 */
using System;
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Ftx
{
	public class FtxOrderPlaceException : Exception
	{
		public FtxOrderPlaceException(string message, Order order) : base(message)
		{
			Order = order;
		}

		public Order Order { get; set; }

		public override string ToString()
		{
			return $"Exception: {base.ToString()}, Order: {Order}";
		}
	}
}
