/*
 * Turns a positional JSON array into a wallet Update record: index 0 is the wallet type, 1 the
 * currency, 2 the balance, 3 unsettled interest and 4 available balance.
 */
using Newtonsoft.Json.Linq;
using System;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Wallets
{
    internal class ConverterUpdate : RecordConverter<Update>
    {
        public override object CreateRecord(JArray array)
        {
            // The wallet type is parsed case-insensitively and becomes null when the text matches
            // no WalletType member. Balance uses a non-nullable cast, so a JSON null there throws.
            // Index 3 accepts null through a nullable cast, and index 4 is read through the base
            // ReadNullableDecimal helper.
            return new Update()
            {
                WalletType = Enum.TryParse<WalletType>((string)array[0], ignoreCase: true, out var e) ? e : null,
                Currency = (string)array[1],
                Balance = (decimal)array[2],
                UnsettledInterest = (decimal?)array[3],
                BalanceAvailable = ReadNullableDecimal(array, 4),
            };
        }
    }

    internal class Update
    {
        private WalletType? _walletType;

        private string _currency;

        private decimal _balance;

        private decimal? _unsettledInterest;

        private decimal? _balanceAvailable;

        public WalletType? WalletType
        {
            get { return _walletType; }
            set { _walletType = value; }
        }

        public string Currency
        {
            get { return _currency; }
            set { _currency = value; }
        }

        public decimal Balance
        {
            get { return _balance; }
            set { _balance = value; }
        }

        public decimal? UnsettledInterest
        {
            get { return _unsettledInterest; }
            set { _unsettledInterest = value; }
        }

        public decimal? BalanceAvailable
        {
            get { return _balanceAvailable; }
            set { _balanceAvailable = value; }
        }
    }
}
