/*
 * Carries one market's settings as plain properties: the stock and money names, precisions, fees,
 * minimums, a trading flag, a type and a collateral flag, with numbers kept as strings.
 */
using System;

namespace BRARIVIA.Whitebit.RestMessages
{
    public class MarketInfo
    {
        private string _name;
        private string _stock;
        private string _money;
        /// <summary>
        /// Precisions are strings, so convert them before using them as digit counts.
        /// </summary>
        private string _stockPrec;
        private string _moneyPrec;
        private string _feePrec;
        /// <summary>
        /// Fees are strings too, so parse them before applying them as rates.
        /// </summary>
        private string _makerFee;
        private string _takerFee;
        /// <summary>
        /// Minimums need numeric parsing before they are compared with an order, since string order
        /// differs: "9" sorts after "10".
        /// </summary>
        private string _minAmount;
        private string _minTotal;
        /// <summary>
        /// Stays false unless it is set, so absent data reads as trading disabled; _isCollateral
        /// behaves the same way.
        /// </summary>
        private bool _tradesEnabled;
        private string _type;
        private bool _isCollateral;

        /// <summary>
        /// No serializer attributes are used, so a name-based serializer binds by these names, and
        /// renaming or recasing a property can leave it unfilled.
        /// </summary>
        public string Name
        {
            get => _name;
            set => _name = value;
        }
        public string stock
        {
            get => _stock;
            set => _stock = value;
        }
        public string money
        {
            get => _money;
            set => _money = value;
        }
        public string stockPrec
        {
            get => _stockPrec;
            set => _stockPrec = value;
        }
        public string moneyPrec
        {
            get => _moneyPrec;
            set => _moneyPrec = value;
        }
        public string feePrec
        {
            get => _feePrec;
            set => _feePrec = value;
        }
        public string makerFee
        {
            get => _makerFee;
            set => _makerFee = value;
        }
        public string takerFee
        {
            get => _takerFee;
            set => _takerFee = value;
        }
        public string minAmount
        {
            get => _minAmount;
            set => _minAmount = value;
        }
        public string minTotal
        {
            get => _minTotal;
            set => _minTotal = value;
        }
        public bool tradesEnabled
        {
            get => _tradesEnabled;
            set => _tradesEnabled = value;
        }
        public string Type
        {
            get => _type;
            set => _type = value;
        }
        public bool isCollateral
        {
            get => _isCollateral;
            set => _isCollateral = value;
        }
    }
}
