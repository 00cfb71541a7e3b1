using System.Text;
using Utils.Common.Network.Sessions;

/// <summary>
/// The connector's text over its line sessions: cu sends a command line, cs reads a received line as text.
/// </summary>
internal static class NetworkTextHelper
{
	internal static void cu(INetworkSession session, string text) => session.Send(Encoding.ASCII.GetBytes(text));

	internal static string cs(byte[] data) => Encoding.ASCII.GetString(data);
}
