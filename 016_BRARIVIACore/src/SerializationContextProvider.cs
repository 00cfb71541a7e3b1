/*
 * Lazily builds one SerializationContextFactory per process under a type-wide lock and hands out a
 * fresh wrapper around it on each call, plus a label path built from the process name.
 */
using System.Runtime.CompilerServices;
using Utils.Common;

internal static partial class SerializationContextProvider
{
    private static SerializationContextFactory _streamSerializationTable;

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static ContextWrapper GetSharedContext()
    {
        _streamSerializationTable ??= new SerializationContextFactory();

        return new ContextWrapper(_streamSerializationTable);
    }

    public static string GetLabel()
    {
        return $@"{ProcessHelper.GetProcessName()}\UserData\";
    }
}
