namespace OBVENO.Indicators
{
    public static class Constants
    {
        /// <summary>
        /// The extension of the alerts' sound files.
        /// </summary>
        public const string FileExtension = ".wav";
    }
}
