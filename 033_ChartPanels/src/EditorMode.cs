/// <summary>
/// Which editor a list item shows: the default one, the alternate one, or the template editor.
/// </summary>
internal enum EditorMode
{
	Default,
	Alternate,
	Edit
}
