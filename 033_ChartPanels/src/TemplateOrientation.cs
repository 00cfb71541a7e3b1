/// <summary>
/// How a template's preview image is laid out on the start page.
/// </summary>
internal enum TemplateOrientation
{
    Horizontal,
    Vertical
}
