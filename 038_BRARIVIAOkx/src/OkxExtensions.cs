/*
 * Helpers for OKX numbers: margin arithmetic, lenient parsing of numeric strings, and an
 * order-size cap taken from an instrument's size limits.
 */
using BRARIVIA.Okx.RestMessages;
using Utils.Common;
#pragma warning disable 1591

namespace BRARIVIA.Okx
{
    public static class OkxExtensions
    {
        /// <summary>
        /// Example: price 100, volume 2, leverage 10 gives 2 * 100 / 10 = 20. Leverage 0 raises
        /// DivideByZeroException from decimal division.
        /// </summary>
        public static decimal InitialMargin(decimal price, decimal volume, decimal leverage)
        {
            var margin = volume * price / leverage;
            return margin;
        }

        /// <summary>
        /// When ToDecimalInvariant gives no value, GetValueOrDefault turns that into 0, so callers
        /// cannot tell "0" apart from an unparsable string.
        /// </summary>
        public static decimal StrToDecimal(this string strNum)
        {
            return strNum.ToDecimalInvariant().GetValueOrDefault();
        }

        /// <summary>
        /// Returns the smallest non-zero limit among the market, stop, iceberg, limit, trigger and
        /// TWAP sizes, with 0 read as "no limit". Example: MaxMktSz "1000", MaxLmtSz "500", the
        /// rest "0" gives 500; if all six are 0 the result is decimal.MaxValue.
        /// </summary>
        public static decimal MaxLotSize(this InstrumentInfo inst)
        {
            var max = inst.MaxMktSz.StrToDecimal();
            if (max == default)
               max = decimal.MaxValue;
               
            // max stop amount
            var stopMax = inst.MaxStopSz.StrToDecimal();
            if(max > stopMax)
                if(stopMax != default)
                    max = stopMax;
            
            // max iceberg amount
            var icebergMax = inst.MaxIcebergSz.StrToDecimal();
            if (max > icebergMax && icebergMax != default)
                max = icebergMax;
            
            // max limit amount
            var limitMax = inst.MaxLmtSz.StrToDecimal();
            if(max > limitMax && limitMax != default)
                max = limitMax;
            
            // max trigger amount
            var mtgMax = inst.MaxTriggerSz.StrToDecimal();
            if (max > mtgMax && mtgMax != default)
                max = mtgMax;
            
            // max twap amount
            var twapMax = inst.MaxTwapSz.StrToDecimal();
            if(max > twapMax && twapMax != default)
                max = twapMax;
            
            return max;
        }
        
    }
}
