/*
 * Plain holder for a server's name and its endpoint string.
 */
namespace BRARIVIA.Core.Server.Common;

public class CurrentServer
{
    public string Name { get; set; }
    public string EndPoint { get; set; }
}
