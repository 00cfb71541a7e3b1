/// <summary>
/// Where RecordReader stands while it splits a row: at its start, after a value, or after a comma.
/// </summary>
internal enum SplitState
{
	Start,
	AfterValue,
	AfterComma
}
