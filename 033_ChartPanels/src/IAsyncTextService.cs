/*
 * Sends bytes to an address asynchronously and returns a string reply, which may be null.
 */
using System.Threading.Tasks;

public interface IAsyncTextService
{
	Task<string?> SendAsync(string address, byte[] content);
}
