/// <summary>
/// Computes a 32-bit FNV-1a hash over each UTF-16 character of a string; null yields zero.
/// </summary>
internal sealed class Fnv1aHash
{
	internal static uint ComputeHash(string? value)
	{
		if (value == null)
			return default;

		const uint fnvPrime = 16777619;
		const uint offsetBasis = 2166136261;

		var hash = offsetBasis;

		for (var i = 0; i < value.Length; i++)
			hash = (value[i] ^ hash) * fnvPrime;

		return hash;
	}
}
