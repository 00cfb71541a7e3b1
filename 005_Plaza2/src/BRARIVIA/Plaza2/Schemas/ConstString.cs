namespace BRARIVIA.Plaza2.Schemas
{
    /// <summary>
    /// Parts of the gateway's scheme names.
    /// </summary>
    internal static class ConstString
    {
        public const string Replication = "REPL";
    }
}
