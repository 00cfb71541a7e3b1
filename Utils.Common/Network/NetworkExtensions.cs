/*
 * Turns text into an EndPoint and compares or formats end points by address text and port.
 * GetAddress and GetPort accept only IPEndPoint and DnsEndPoint and throw for any other kind, and
 * every other method goes through them.
 */
namespace Utils.Common.Network
{
	using System;
	using System.Globalization;
	using System.Net;

	public static class NetworkExtensions
	{
		/// <summary>
		/// "host:port" or "scheme://host:port" as an end point: an <see cref="IPEndPoint"/> for an
		/// address, else a <see cref="DnsEndPoint"/>; text without a port throws <see cref="FormatException"/>.
		/// </summary>
		public static EndPoint ToEndPoint(this string value)
		{
			var text = value.Trim();
			var scheme = text.IndexOf("://", StringComparison.Ordinal);
			if (scheme >= 0)
				text = text.Substring(scheme + 3).TrimEnd('/');

			// Splitting at the last colon lets "[::1]:8080" give host "::1" after the brackets are
			// trimmed, and port 8080.
			var colon = text.LastIndexOf(':');
			if (colon < 0)
				throw new FormatException($"'{value}' is no host:port.");
			var host = text.Substring(0, colon).Trim('[', ']');
			// A port that is not a number, as in "host:", makes int.Parse throw FormatException.
			var port = int.Parse(text.Substring(colon + 1), CultureInfo.InvariantCulture);

			return IPAddress.TryParse(host, out var address) ? new IPEndPoint(address, port) : new DnsEndPoint(host, port);
		}

		public static string GetAddress(this EndPoint endPoint) => endPoint switch
		{
			IPEndPoint ip => ip.Address.ToString(),
			DnsEndPoint dns => dns.Host,
			_ => throw new ArgumentOutOfRangeException(nameof(endPoint), endPoint, null)
		};

		public static int GetPort(this EndPoint endPoint) => endPoint switch
		{
			IPEndPoint ip => ip.Port,
			DnsEndPoint dns => dns.Port,
			_ => throw new ArgumentOutOfRangeException(nameof(endPoint), endPoint, null)
		};

		public static string GetAddressWithPort(this EndPoint endPoint) => endPoint.GetAddress() + ":" + endPoint.GetPort().ToString(CultureInfo.InvariantCulture);

		/// <summary>
		/// Hosts compare without regard to case, so "Example.com:80" and "example.COM:80" are
		/// equal. A null other gives false.
		/// </summary>
		public static bool IsEqualTo(this EndPoint endPoint, EndPoint other) =>
			other != null && string.Equals(endPoint.GetAddress(), other.GetAddress(), StringComparison.OrdinalIgnoreCase) && endPoint.GetPort() == other.GetPort();

		/// <summary>
		/// The string is parsed first, so text without a port throws FormatException rather than
		/// returning false.
		/// </summary>
		public static bool IsEqualTo(this EndPoint endPoint, string other) => other != null && endPoint.IsEqualTo(other.ToEndPoint());
	}
}
