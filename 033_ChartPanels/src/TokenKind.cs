/// <summary>
/// Kind of the next character RecordReader meets in a row.
/// </summary>
internal enum TokenKind
{
	Other,
	Whitespace,
	Colon,
	Quote,
	Comma,
	Backslash,
	End
}
