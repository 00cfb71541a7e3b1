using System.Text;
using Utils.Common.Network.Sessions;

/// <summary>
/// The connector's text over its line sessions: SendText sends a command line, ReadText reads a received line as text.
/// </summary>
internal static class NetworkTextHelper
{
	internal static void SendText(INetworkSession session, string text) => session.Send(Encoding.ASCII.GetBytes(text));

	internal static string ReadText(byte[] data) => Encoding.ASCII.GetString(data);
}
