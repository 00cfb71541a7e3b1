/// <summary>
/// One row of a stored table, read by column name or position (RecordReader's rows); a missing
/// column gives false.
/// </summary>
internal interface ILookupTable
{
	int Count { get; }

	bool TryGetByName(string name, out string value);

	bool TryGetByIndex(int index, out string value);
}
