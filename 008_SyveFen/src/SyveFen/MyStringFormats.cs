namespace SyveFen
{
    /// <summary>
    /// The composite formats the panels write their values with.
    /// </summary>
    public static class MyStringFormats
    {
        public const string StringFormatVolume = "{0:0.##}";
    }
}
