/*
 * Base of every market data request. It carries a request id, a contract, a date range and a
 * cancellation token.
 */
using System;
using System.Threading;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.DataProvider.Requests
{
    public abstract class MarketDataRequest
    {
        #region Fields

        private long _contractId;

        private Contract _contract;

        #endregion

        #region Properties

        public long RequestId { get; set; }

        /// <summary>
        /// The Contract's Id is used whenever a Contract is set; the stored id is used only when
        /// Contract is null.
        /// </summary>
        public long ContractId
        {
            get => Contract?.Id ?? _contractId;
            set => _contractId = value;
        }

        public Contract Contract
        {
            get => _contract;
            set
            {
                _contract = value;
                // Setting Contract overwrites any id set before it, so assigning null after
                // ContractId = 5 leaves ContractId at 0.
                _contractId = value?.Id ?? 0;
            }
        }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public CancellationToken CancellationToken { get; set; }

        #endregion
    }
}
