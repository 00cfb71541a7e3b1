namespace BRARIVIA.Attributes.Restrictions;

/// <summary>
/// Holds the namespace BRARIVIA.Attributes.Restrictions in being: the settings of the GainFutures,
/// Bybit and Rithmic connectors import it, but use no type of it, and C# knows a namespace only by
/// a type in it.
/// </summary>
internal static class NamespaceHolder
{
}
