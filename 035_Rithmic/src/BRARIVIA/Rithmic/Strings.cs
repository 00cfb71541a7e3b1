namespace BRARIVIA.Rithmic
{
	/// <summary>The texts the Rithmic settings build their names from.</summary>
	internal static class Strings
	{
		/// <summary>Joins the orders login and the market data login in one connection name.</summary>
		public const string CONNECTION_JOINER = " / ";
	}
}

namespace OBVENO
{
	/// <summary>The localized words the connection's description is built from.</summary>
	internal sealed class Strings
	{
		public static Strings Instance { get; } = new Strings();

		public string Connected => "Connected";

		public string NotConnected => "Not connected";

		public string OrdersWord => "Orders";

		public string UserWord => "User";

		public string ServerWord => "Server";

		public string DataWord => "Data";
	}
}
