namespace BRARIVIA.Attributes.ColumnSettings;

/// <summary>
/// Holds the namespace BRARIVIA.Attributes.ColumnSettings in being: the trading module's
/// HistogramColumn names it in a using alias, but uses no type of it, and C# knows a namespace only
/// by a type in it.
/// </summary>
internal static class NamespaceHolder
{
}
