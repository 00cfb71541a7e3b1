namespace BRARIVIA.Phemex.RestMessages.Enums
{
    /// <summary>A product's <c>type</c> as the products list gives it.</summary>
    public static class SymbolTypes
    {
        public const string Spot = "Spot";
        public const string Contract = "Inverse";
        public const string Perp = "Perpetual";
    }

    /// <summary>A hedged position's <c>posMode</c>.</summary>
    public static class PositionModes
    {
        public const string Hedged = "Hedged";
        public const string OneWay = "OneWay";
    }

    /// <summary>An order push's <c>tradeType</c> and <c>side</c>.</summary>
    public static class PushResultType
    {
        public const string Trade = "Trade";
    }

    public static class OrderSide
    {
        public const string Buy = "Buy";
        public const string Sell = "Sell";
    }
}

// The connector's files import these namespaces and take nothing from them.
namespace BRARIVIA.Phemex.RestMessages.Enums.Enum { internal static class Namespace { } }
namespace BRARIVIA.Phemex.RestMessages.Orders { internal static class Namespace { } }
namespace BRARIVIA.Phemex.WsMessages.Responses { internal static class Namespace { } }
namespace BRARIVIA.Phemex.WsMessages.Common { internal static class Namespace { } }
namespace BRARIVIA.Phemex.AlgoOrders { internal static class Namespace { } }
namespace BRARIVIA.Phemex.AlgoOrders.FuturesOcoOrder { internal static class Namespace { } }
namespace BRARIVIA.Phemex.Messages.Common { internal static class Namespace { } }
