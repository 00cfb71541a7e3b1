/*
 * Holds a suggested new function's text and the contact given with it.
 */
using System.Net.Http;

namespace BRARIVIA.SystemStatistics.Models;
public class SuggestNewFunctionData : ClientDataBase
{
	public string Contact { get; set; }
	public string Text { get; set; }
}
