/*
 * Holds a rendering failure's message, stack trace, exception text and source as plain strings.
 */
using System;
using System.Net.Http;

namespace BRARIVIA.SystemStatistics.Models;
public class RenderData : ClientDataBase
{
	public string Message { get; set; }
	public string StackTrace { get; set; }
	public string Exception { get; set; }
	public string Source { get; set; }
}
