/*
 * Plain settings holder for a named formatting rule: the field it targets or its whole row, an
 * expression, and optional foreground and background colors.
 */
using System.Windows.Media;

public sealed class ConditionalFormatRule
{
    public string Name { get; set; }
    public bool ApplyToRow { get; set; }
    public string FieldName { get; set; }
    public string Expression { get; set; }
    public Color? Foreground { get; set; }
    public Color? Background { get; set; }
}
