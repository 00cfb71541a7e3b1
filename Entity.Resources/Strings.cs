namespace Entity.Resources
{
    /// <summary>
    /// The texts 033's serialization binder logs when it looks for a type of BRARIVIA.Core in the
    /// program's own assembly ({0}: the type, {1}: the assembly it was written with; {0}: the error).
    /// </summary>
    public static class Strings
    {
        public static string BasicBinder_TryingToFindInExecutingAssembly => "Type {0} of {1} not found there; looking for it in the executing assembly.";

        public static string BasicBinder_UnhandledException => "Looking for a type in the executing assembly failed: {0}";
    }
}
