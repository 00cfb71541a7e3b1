/*
 * Defines seven request kinds as EntityType constants made by casting the integers 200 through
 * 206. Being const, they can serve directly as case labels when switching on an entity's
 * EntityType.
 */
using OBVENO.DataFeedsCore;

namespace OBVENO.FixServer
{
    public class FixEntityType
    {
        public const EntityType RequestMarketData = (EntityType)200;

        public const EntityType RequestOrders = (EntityType)201;

        public const EntityType RequestSecurities = (EntityType)202;

        public const EntityType RequestPositions = (EntityType)203;

        public const EntityType RequestRegisterOrder = (EntityType)204;

        public const EntityType RequestReplaceOrder = (EntityType)205;

        public const EntityType RequestCancelOrder = (EntityType)206;
    }
}
