/*
 * Describes one executed trade as plain get/set properties over private fields, on top of
 * ClientDataBase. Non-nullable members read false, zero or default(DateTimeOffset) until assigned.
 * The nullable ones (Commission, IsContinuous, IsDemoConnector, IsMaker) stay null instead, so
 * "not given" can be told apart from false or 0.
 */
using System;

namespace BRARIVIA.SystemStatistics.Models
{
    public class MyTradeData : ClientDataBase
    {
        private bool isPortfolioGroup;
        private decimal price;
        /// <summary>
        /// Keeps the offset with the time; an unset value is default(DateTimeOffset), midnight of
        /// year 1 at offset zero.
        /// </summary>
        private DateTimeOffset time;
        private decimal volume;
        private decimal openVolume;
        /// <summary>
        /// Null means no commission was given, which differs from a commission of 0.
        /// CommissionCurrency is a separate string and is neither cleared nor checked with it.
        /// </summary>
        private decimal? commission;
        private string commissionCurrency;
        /// <summary>
        /// Free text, so any string is accepted as a direction.
        /// </summary>
        private string orderDirection;
        private string contract;
        private string exchange;
        private bool? isContinuous;
        private string instrument;
        private string instrumentGroup;
        private string connectorType;
        private bool? isDemoConnector;
        private bool isObveno;
        /// <summary>
        /// Typed as object, so it can hold any value, including a boxed number; readers must check
        /// its runtime type before use.
        /// </summary>
        private object rebate;
        private bool? isMaker;

        public bool IsPortfolioGroup { get => isPortfolioGroup; set => isPortfolioGroup = value; }
        public decimal Price { get => price; set => price = value; }
        public DateTimeOffset Time { get => time; set => time = value; }
        public decimal Volume { get => volume; set => volume = value; }
        public decimal OpenVolume { get => openVolume; set => openVolume = value; }
        public decimal? Commission { get => commission; set => commission = value; }
        public string CommissionCurrency { get => commissionCurrency; set => commissionCurrency = value; }
        public string OrderDirection { get => orderDirection; set => orderDirection = value; }
        public string Contract { get => contract; set => contract = value; }
        public string Exchange { get => exchange; set => exchange = value; }
        public bool? IsContinuous { get => isContinuous; set => isContinuous = value; }
        public string Instrument { get => instrument; set => instrument = value; }
        public string InstrumentGroup { get => instrumentGroup; set => instrumentGroup = value; }
        public string ConnectorType { get => connectorType; set => connectorType = value; }
        public bool? IsDemoConnector { get => isDemoConnector; set => isDemoConnector = value; }
        public bool IsObveno { get => isObveno; set => isObveno = value; }
        public object Rebate { get => rebate; set => rebate = value; }
        public bool? IsMaker { get => isMaker; set => isMaker = value; }
    }
}
