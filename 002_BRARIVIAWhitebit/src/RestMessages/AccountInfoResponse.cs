/*
 * Maps account figures from a REST response, and one asset's balance, from JSON through
 * Newtonsoft.Json attributes; amounts stay text, and only leverage is numeric.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages
{
    /// <summary>
    /// Adds account fields to RestResponse, and each JsonProperty binds a camelCase key to its
    /// property.
    /// </summary>
    public class AccountInfoResponse : RestResponse
    {
        private string _equity;
        private string _margin;
        private string _freeMargin;
        private string _unrealizedFunding;
        private string _pnl;
        private int _leverage;

        /// <summary>
        /// Equity and the other amounts are strings, so the text is kept as received and must be
        /// parsed before any arithmetic.
        /// </summary>
        [JsonProperty("equity")]
        public string Equity
        {
            get => _equity;
            set => _equity = value;
        }

        [JsonProperty("margin")]
        public string Margin
        {
            get => _margin;
            set => _margin = value;
        }

        [JsonProperty("freeMargin")]
        public string FreeMargin
        {
            get => _freeMargin;
            set => _freeMargin = value;
        }

        [JsonProperty("unrealizedFunding")]
        public string UnrealizedFunding
        {
            get => _unrealizedFunding;
            set => _unrealizedFunding = value;
        }

        [JsonProperty("pnl")]
        public string Pnl
        {
            get => _pnl;
            set => _pnl = value;
        }

        /// <summary>
        /// If the key is absent, leverage stays 0.
        /// </summary>
        [JsonProperty("leverage")]
        public int Leverage
        {
            get => _leverage;
            set => _leverage = value;
        }
    }

    /// <summary>
    /// Stands alone rather than deriving from RestResponse; available and freeze stay null when
    /// their keys are missing.
    /// </summary>
    public class BalanceInfo
    {
        private string _available;
        private string _freeze;

        [JsonProperty("available")]
        public string Available
        {
            get => _available;
            set => _available = value;
        }
        [JsonProperty("freeze")]
        public string Freeze
        {
            get => _freeze;
            set => _freeze = value;
        }
    }
}
