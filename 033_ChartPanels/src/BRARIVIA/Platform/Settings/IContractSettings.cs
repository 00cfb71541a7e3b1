/*
 * Internal contract that locates a contract by id or identifier, with its connector's id and name.
 */
using BRARIVIA.Core.Models;
using System;

namespace BRARIVIA.Platform.Settings
{
    interface IContractSettings
    {
        long? ContractId { get; set; }

        ContractIdentifier? ContractIdentifier { get; set; }

        Guid? ConnectorId { get; set; }

        string ConnectorName { get; set; }
    }
}
