/*
 * Data provider settings, where Path defaults to empty and CalculateAllPrices to true.
 */
using System;

namespace OBVENO.Types
{
    public class DataProviderConfig
    {
        public DataProviderType Type;
        public string Path = string.Empty;
        public bool CalculateAllPrices = true;
    }
}
