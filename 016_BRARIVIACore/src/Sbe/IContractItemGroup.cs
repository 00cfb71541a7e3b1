/*
 * Trading parameters of a contract carried in an SBE message group.
 */
namespace BRARIVIA.Core.Sbe;

public interface IContractItemGroup
{
    double TickSize { get; }

    double TickCost { get; }

    double MinLot { get; }

    double LotSize { get; }

    ulong Expiration { get; }
}
