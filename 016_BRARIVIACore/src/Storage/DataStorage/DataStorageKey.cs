/*
 * Holds a key as an ordered array of string segments; Add returns a longer key and leaves the
 * original unchanged.
 */
using System;
using System.Linq;
using Utils.Common;

namespace BRARIVIA.Core.Storage.DataStorage;

public readonly struct DataStorageKey
{
	public static readonly DataStorageKey Empty = new DataStorageKey(Array.Empty<string>());

	public string[] Key
	{
		get
		{
			return this._key;
		}
	}

	public DataStorageKey(string[] key)
	{
		if (key == null)
		{
			throw new ArgumentNullException("key");
		}
		this._key = key;
	}

	public DataStorageKey Add(string value)
	{
		if (value == null)
		{
			throw new ArgumentNullException("value");
		}
		// Copies the segments into a new array with value appended, so ["a","b"].Add("c") yields
		// ["a","b","c"].
		return new DataStorageKey(this.Key.Concat(new string[]
		{
			value
		}).ToArray<string>());
	}

	public override string ToString()
	{
		return this.Key.Join(" : ") ?? string.Empty;
	}

	private readonly string[] _key;
}
