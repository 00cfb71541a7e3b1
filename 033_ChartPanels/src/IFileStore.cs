/*
 * File operations on string-named locations: listing files, copying with a bool flag, writing from
 * a stream, checking existence and opening streams.
 */
using System.Collections.Generic;
using System.IO;

internal interface IFileStore
{
	IEnumerable<string> GetFiles(string p0);

	void CopyFile(string p0, string p1, string p2, bool p3);

	void WriteFile(string p0, Stream p1, string p2);

	bool FileExists(string p0, string p1);

	Stream OpenFile(string p0, string p1);
}
