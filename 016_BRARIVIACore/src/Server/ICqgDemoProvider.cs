/*
 * Asks for a demo account; IsRequestAllowed tells whether a request may be made.
 */
namespace BRARIVIA.Core.Server;

using System.Threading.Tasks;

public interface ICqgDemoProvider
{
    bool IsRequestAllowed { get; }

    Task<string> RequestCqgDemo(CqgDemoRequest info);
}
