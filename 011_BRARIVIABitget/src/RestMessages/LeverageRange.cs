/*
 * Maps a symbol's leverage bounds from JSON. minLeverage and maxLeverage stay strings, so any
 * comparison or arithmetic needs them parsed first, and a missing bound stays null.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class LeverageRange
    {
        private string _symbol;
        private string _minLeverage;
        private string _maxLeverage;

        [JsonProperty(PropertyName = "symbol")]
        public string Symbol
        {
            get => _symbol;
            set => _symbol = value;
        }

        [JsonProperty(PropertyName = "minLeverage")]
        public string MinLeverage
        {
            get => _minLeverage;
            set => _minLeverage = value;
        }

        [JsonProperty(PropertyName = "maxLeverage")]
        public string MaxLeverage
        {
            get => _maxLeverage;
            set => _maxLeverage = value;
        }
    }
}
