/*
 * A contract definition entry that adds an id and a type to the item group. Each Get method writes
 * its field into dst starting at dstOffset and returns an int.
 */
namespace BRARIVIA.Core.Sbe;

using Messages;

public interface IContractDefinitionItemGroup : IContractItemGroup
{
    long ContractId { get; }

    SbeInstrumentTypes Type { get; }

    int GetCode(byte[] dst, int dstOffset);

    int GetExchange(byte[] dst, int dstOffset);

    int GetName(byte[] dst, int dstOffset);
}
