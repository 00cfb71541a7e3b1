/*
 * Holds relative REST endpoint paths, without leading slashes, so they can be appended to a base
 * address. Spot, futures and hedged futures each get their own paths.
 */
namespace BRARIVIA.Phemex.Common
{
    public static class RestUrls
    {
        public const string Markets = "public/products";
        public const string Wallets = "spot/wallets";
        public const string TradeMode = "g-positions/switch-pos-mode-sync";
        public const string SpotOrders = "spot/orders";
        public const string PlaceFutureOrder = "orders/create";
        public const string CancelFutureOrders = "orders/cancel";
        /// <summary>
        /// The "g-" prefixed paths belong to the hedged variants, beside their unprefixed futures
        /// counterparts.
        /// </summary>
        public const string CancelHedgedOrders = "g-orders/cancel";
        public const string OpenSpotOrder = "spot/orders/create";
        public const string PlaceHedgeFutureOrder = "g-orders/create";
        public const string PlaceHedgeFutureReserved = "g-orders";
        public const string PlaceFutureReserved = "orders";
    }
}
