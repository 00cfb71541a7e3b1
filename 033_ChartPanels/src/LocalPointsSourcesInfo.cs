using System.Net;

/// <summary>
/// Where the services that run beside the platform on this machine listen: the network gate and
/// the data feed recorder.
/// </summary>
internal static class LocalPointsSourcesInfo
{
	public static readonly EndPoint GateLocalEndPoint = new IPEndPoint(IPAddress.Loopback, 7445);

	public static readonly EndPoint RecorderLocalEndPoint = new IPEndPoint(IPAddress.Loopback, 7446);
}
