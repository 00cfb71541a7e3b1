namespace BRARIVIA.Core.Sbe.Protocol;

/// <summary>
/// Three message files import this namespace and use nothing from it; this keeps the namespace in
/// the assembly so that their using resolves.
/// </summary>
internal static class Namespace
{
}
