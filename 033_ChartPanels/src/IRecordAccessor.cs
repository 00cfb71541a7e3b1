/*
 * Reads and writes fields of T0 records by string name, as objects or as strings, through Try
 * methods. It lists names, sections and tags, creates records, and fills them through an
 * IEntityResolver.
 */
using System.Collections.Generic;

internal interface IRecordAccessor<T0> where T0 : class
{
	IReadOnlyList<string> GetNames();

	IReadOnlyList<string> GetSectionNames();

	IReadOnlyList<string> GetTags();

	T0 CreateRecord();

	bool TryGetValue(T0 p0, string p1, out object p2);

	bool TrySetValue(T0 p0, string p1, object p2);

	bool TryGetString(T0 p0, string p1, out string p2);

	bool TrySetString(T0 p0, string p1, string p2);

	void Populate(T0 p0, IEntityResolver p1);
}
