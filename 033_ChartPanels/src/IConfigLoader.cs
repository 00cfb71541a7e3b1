/*
 * Disposable loader that lists its keys and loads from a string-to-string dictionary, returning a
 * bool.
 */
using System;
using System.Collections.Generic;

internal interface IConfigLoader : IDisposable
{
	string[] GetKeys();

	bool LoadFromDictionary(IDictionary<string, string> p0);
}
