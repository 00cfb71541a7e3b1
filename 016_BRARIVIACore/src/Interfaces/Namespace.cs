namespace BRARIVIA.Core.Interfaces;

/// <summary>
/// A file imports this namespace and uses nothing from it; this keeps the namespace in the
/// assembly so that its using resolves.
/// </summary>
internal static class Namespace
{
}
