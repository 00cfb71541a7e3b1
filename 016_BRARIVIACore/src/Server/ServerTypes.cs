/*
 * Server roles, used as keys for server descriptions.
 */
namespace BRARIVIA.Core.Server;

public enum ServerTypes
{
    Auth,
    MarketData,
    Emulation,
    Router,
    RealtimeMarketData
}
