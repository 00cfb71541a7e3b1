namespace OBVENO.Types
{
    /// <summary>
    /// <para>Ru: Перечень таймфреймов, в которых строятся свечи.</para>
    /// <para>Eng: The List of timeframes where candles are built.</para>
    /// </summary>
    public enum TF
    {
        /// <summary>
        /// Values are minutes, e.g. H4 = 240 and Weekly = 10080; Custom = -1 is not a length in
        /// minutes.
        /// </summary>
        M1 = 1,
        M5 = 5,
        M10 = 10,
        M15 = 15,
        M30 = 30,
        M60 = 60,
        Daily = 1440,
        H4 = 240,
        Weekly = 10080,
        Custom = -1
    }
}
