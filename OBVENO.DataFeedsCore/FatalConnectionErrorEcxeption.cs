using System;

namespace OBVENO.DataFeedsCore
{
	/// <summary>
	/// The error a connector raises when it gives up connecting (no retry helps: missing settings, the server
	/// refused, no answer in time).
	/// </summary>
	public class FatalConnectionErrorEcxeption : Exception
	{
		public FatalConnectionErrorEcxeption(string message)
			: base(message)
		{
		}
	}
}
