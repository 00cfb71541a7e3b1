using System.Diagnostics;
using System.Globalization;
using System.Reflection;

// The core's hider of its own code (ProtoHelper's calls run through it): only its called form. Nothing hidden is run
// or decoded; each call is given back as its number, as text, or as that text's bytes where the calling method
// returns bytes.
internal sealed class SerializationContextFactory
{
}

internal sealed class ContextWrapper(SerializationContextFactory factory)
{
    public object Invoke(int token, string name, object[] arguments)
    {
        string number = token.ToString(CultureInfo.InvariantCulture);
        return ((MethodInfo)typeof(ContextWrapper).Module.ResolveMethod(token)).ReturnType == typeof(byte[]) ? System.Text.Encoding.UTF8.GetBytes(number) : number;
    }
}

internal static partial class SerializationContextProvider
{
    /// <summary>The number of the method that calls.</summary>
    public static int GetCallToken() => new StackFrame(1).GetMethod().MetadataToken;
}
