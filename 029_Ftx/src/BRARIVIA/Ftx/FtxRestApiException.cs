/*
 * Signals a failed REST call and records the request URL. The first constructor also sets a
 * numeric error code, and the second leaves ErrorCode at 0.
 */
using System;

namespace BRARIVIA.Ftx
{
	public class FtxRestApiException : Exception
	{
		public FtxRestApiException(string message, int errorCode, string fullUrl) : base(message)
		{
			ErrorCode = errorCode;
			FullUrl = fullUrl;
		}

		public FtxRestApiException(string message, string fullUrl) : base(message)
		{
			FullUrl = fullUrl;
		}

		public int ErrorCode { get; set; }
		public string FullUrl { get; set; }

		public override string ToString()
		{
			return $"Exception: {base.ToString()}, ErrorCode: {ErrorCode}, FullUrl: {FullUrl}";
		}
	}
}
