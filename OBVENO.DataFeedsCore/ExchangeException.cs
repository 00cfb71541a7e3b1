using System;

namespace OBVENO.DataFeedsCore
{
	/// <summary>
	/// An error the exchange answered a request with, passed on to the platform; the exchange's own error is inside.
	/// </summary>
	public class ExchangeException : Exception
	{
		public ExchangeException(Exception innerException)
			: base(innerException.Message, innerException)
		{
		}

		/// <summary>The exchange's own error text, as the platform shows it to the user.</summary>
		public string DisplayText => Message;
	}
}
