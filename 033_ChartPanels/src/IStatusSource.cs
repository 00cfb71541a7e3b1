/*
 * Disposable source of status data exposing an index, names, a key, and checks for emptiness and
 * end of data.
 */
using System;

internal interface IStatusSource : IDisposable
{
	int GetIndex();

	string[] GetNames();

	bool IsEmpty();

	bool IsEndOfData();

	string GetKey();

	bool TryGetStatus(out ILookupTable status);
}
