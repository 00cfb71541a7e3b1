namespace OBVENO.Indicators
{
    /// <summary>
    /// The platform's settings an indicator may read.
    /// </summary>
    public interface IPlatformSettings
    {
        /// <summary>
        /// The share of a profile's volume, in percent, that its value area holds.
        /// </summary>
        int ValueAreaPercent { get; }

        /// <summary>
        /// The folder the platform keeps its data in.
        /// </summary>
        string DataPath { get; }
    }
}
