using System.Diagnostics;
using System.Globalization;

// The core's hider of its own code (ProtoHelper's calls run through it): only its called form. Nothing hidden is run
// or decoded; each call is given back as its number, as text.
internal sealed class SerializationContextFactory
{
}

internal sealed class ContextWrapper(SerializationContextFactory factory)
{
    public object Invoke(int token, string name, object[] arguments) => token.ToString(CultureInfo.InvariantCulture);
}

internal static partial class SerializationContextProvider
{
    /// <summary>The number of the method that calls.</summary>
    public static int GetCallToken() => new StackFrame(1).GetMethod().MetadataToken;
}
