/*
 * Extension methods convert between EcnId values and venue code strings in both directions.
 * Leaving the enum, NONE becomes null. Coming back, null or blank text becomes NONE, so that pair
 * round-trips. Other member names parse back through the explicit switch or the Enum.GetNames
 * fallback.
 */
using System;

namespace BRARIVIA.Core.Models
{
	/// <summary>
	/// Both overloads are named ToEcn. The receiver type alone picks the direction: called on an
	/// EcnId it yields a string, called on a string it yields an EcnId.
	/// </summary>
	public static class EcnHelper
	{
		/// <summary>
		/// Values other than NONE give their member name, e.g. EcnId.ARCX gives "ARCX". A value
		/// with no named member gives its number as text, which the string overload then rejects
		/// with ArgumentOutOfRangeException.
		/// </summary>
		public static string ToEcn(this EcnId ecn)  => ecn == EcnId.NONE ? null : ecn.ToString();
		
		/// <summary>
		/// Null, empty or whitespace input gives NONE, while any other code must match an EcnId member
		/// name exactly, case included, or ArgumentOutOfRangeException is thrown. A new venue needs an
		/// EcnId member.
		/// </summary>
		public static EcnId ToEcn(this string ecn) 
			=> string.IsNullOrWhiteSpace(ecn) ? EcnId.NONE :
			                                    ecn switch
			                                    {
				                                    "AMEX"  => EcnId.AMEX,
				                                    "ARCX"  => EcnId.ARCX,
				                                    "NASDAQ"=> EcnId.NASDAQ,
				                                    "BX"    => EcnId.BX,
				                                    "NSX"   => EcnId.NSX,
				                                    "PSX"   => EcnId.PSX,
				                                    "ADFN"  => EcnId.ADFN,
				                                    "NSE"   => EcnId.NSE,
				                                    "MI"    => EcnId.MI,
				                                    "ISE"   => EcnId.ISE,
				                                    "EDGA"  => EcnId.EDGA,
				                                    "EDGE"  => EcnId.EDGE,
				                                    "EDGD"  => EcnId.EDGD,
				                                    "EDGX"  => EcnId.EDGX,
				                                    "CME"   => EcnId.CME,
				                                    "NYSE"  => EcnId.NYSE,
				                                    "ARCA"  => EcnId.ARCA,
				                                    "OTC"   => EcnId.OTC,
				                                    "CBOE"  => EcnId.CBOE,
				                                    "BATS"  => EcnId.BATS,
				                                    "BATX"  => EcnId.BATX,
				                                    "BATY"  => EcnId.BATY,
				                                    "CHX"   => EcnId.CHX,
				                                    "PHX"   => EcnId.PHX,
				                                    "PHL"   => EcnId.PHL,
				                                    "BOS"   => EcnId.BOS,
				                                    "NTRF"  => EcnId.NTRF,
				                                    _ => Array.IndexOf(Enum.GetNames(typeof(EcnId)), ecn) >= 0
					                                    ? (EcnId)Enum.Parse(typeof(EcnId), ecn)
					                                    : throw new ArgumentOutOfRangeException(nameof(ecn), ecn,null),
			                                    };
	}
}
