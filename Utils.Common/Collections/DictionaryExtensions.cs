namespace Utils.Common.Collections
{
	using System;
	using System.Collections.Generic;

	public static class DictionaryExtensions
	{
		public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> factory)
		{
			if (!dictionary.TryGetValue(key, out var value))
			{
				value = factory(key);
				dictionary.Add(key, value);
			}

			return value;
		}

		public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
			where TValue : new()
		{
			return dictionary.GetOrAdd(key, _ => new TValue());
		}

		/// <summary>
		/// The key's value, or the default when the key is not there.
		/// </summary>
		public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			return dictionary.TryGetValue(key, out var value) ? value : default;
		}

		/// <summary>
		/// Adds the amount to the key's count (a missing key counts from zero) and gives the new count.
		/// </summary>
		public static int IncrementValue<TKey>(this IDictionary<TKey, int> dictionary, TKey key, int amount)
		{
			dictionary.TryGetValue(key, out var value);
			value += amount;
			dictionary[key] = value;
			return value;
		}

		/// <summary>
		/// Removes the key and gives its value, or the default when the key is not there.
		/// </summary>
		public static TValue TryGetAndRemove<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			return dictionary.Remove(key, out var value) ? value : default;
		}

		/// <summary>
		/// The first key that holds the value, or the default.
		/// </summary>
		public static TKey TryGetKeyByValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue value)
		{
			foreach (var pair in dictionary)
			{
				if (EqualityComparer<TValue>.Default.Equals(pair.Value, value))
					return pair.Key;
			}

			return default;
		}
	}
}
