namespace BRARIVIA.Attributes.Metadata;

/// <summary>
/// Holds the namespace BRARIVIA.Attributes.Metadata in being: the docking part's
/// ClosingPanelsViewModel imports it, but uses no type of it, and C# knows a namespace only by a
/// type in it.
/// </summary>
internal static class NamespaceHolder
{
}
