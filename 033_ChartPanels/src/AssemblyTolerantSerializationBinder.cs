using System;
using System.Reflection;
using Newtonsoft.Json.Serialization;
using Utils.Common.Logging;

/// <summary>
/// Базовый биндер, выполняющий поиск типа в текущей сборке по имени, 
/// если сборка отличается от текущей
/// </summary>
internal sealed class AssemblyTolerantSerializationBinder : DefaultSerializationBinder
{
    /// <summary>
    /// Ленивый экземпляр сборки
    /// </summary>
    private readonly Lazy<Assembly> executingAssembly;

    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    public AssemblyTolerantSerializationBinder()
    {
        // Called from a lambda of this assembly: given as a method group, Lazy itself would call it and
        // get the runtime's core library.
        executingAssembly = new Lazy<Assembly>(() => Assembly.GetExecutingAssembly());
    }

    /// <summary>
    /// Попытка получить тип из текущей сборки
    /// </summary>
    private bool TryFindInExecutingAssembly(string assemblyName, string typeName, out Type type)
    {
        try
        {
            LoggerHelper.LogInfo(this, Entity.Resources.Strings.BasicBinder_TryingToFindInExecutingAssembly, typeName, assemblyName);

            const string coreAssemblyName = nameof(BRARIVIA) + "." + nameof(BRARIVIA.Core);

            if (new AssemblyName(assemblyName).Name != coreAssemblyName)
            {
                type = null;
                return false;
            }

            // The Lazy wrapper defers the assembly lookup until the first fallback is needed.
            type = executingAssembly.Value.GetType(typeName);
            return type != null;
        }
        catch (Exception e)
        {
            // A malformed assembly name or a failed lookup counts as "not found", and the caller
            // then rethrows the original error.
            LoggerHelper.LogWarn(this, Entity.Resources.Strings.BasicBinder_UnhandledException, e);
        }

        type = null;
        return false;
    }

    /// <summary>
    /// Метод перехода к поиску типа
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        try
        {
            // The standard resolution is tried first, and the fallback runs only when it throws.
            return base.BindToType(assemblyName, typeName);
        }
        catch
        {
            if (TryFindInExecutingAssembly(assemblyName, typeName, out var type))
                return type;

            // Rethrowing keeps the original exception and stack trace when the fallback finds
            // nothing.
            throw;
        }
    }
}
