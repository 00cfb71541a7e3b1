using System;

namespace OBVENO.DataFeedsCore
{
	/// <summary>
	/// The route (ECN) of an order, trade or quote as a number on the wire; its name is the route's text.
	/// </summary>
	public enum EcnId : byte
	{
		Unknown
	}

	public static class EcnIdExtensions
	{
		/// <summary>
		/// The route's text; none for Unknown.
		/// </summary>
		public static string ToEcn(this EcnId ecn) => ecn == EcnId.Unknown ? null : ecn.ToString();

		/// <summary>
		/// The route a text names; Unknown for no text or a text that names none.
		/// </summary>
		public static EcnId ToEcn(this string ecn) => Enum.TryParse<EcnId>(ecn, true, out var id) ? id : EcnId.Unknown;
	}
}
