/*
 * Holds a platform rating: an optional score, three free-text comments and a finished flag.
 */
using System.Net.Http;

namespace BRARIVIA.SystemStatistics.Models;
public class PlatformRateData : ClientDataBase
{
	public int? Rate { get; set; }
	public string LikeComment { get; set; }
	public string NotLikeComment { get; set; }
	public string ImprovedComment { get; set; }
	public bool IsFinished { get; set; }
}
