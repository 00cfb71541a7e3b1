/*
 * Same names and order as SbeMarketDataRejectReasons up to InternalError, plus OperationTimedOut.
 */
namespace BRARIVIA.Core.Models;

public enum ContractSubscriptionResults
{
    Success,
    UnknownSymbol,
    MultipleSymbols,
    InsufficientPermissions,
    UnsupportedMarketDataType,
    SubscriptionNotExist,
    InternalError,
    OperationTimedOut
}
