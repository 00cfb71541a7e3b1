namespace SyveFen
{
    /// <summary>
    /// The font of the chart's axes.
    /// </summary>
    public static class JetBrainsMonoSemiBold
    {
        public const string Name = "JetBrains Mono SemiBold";
    }
}
