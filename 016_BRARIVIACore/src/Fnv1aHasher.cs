/// <summary>
/// Hashes a string to a uint in FNV-1a style: each UTF-16 char, not each byte, is XORed in, then
/// the hash is multiplied by the prime.
/// </summary>
internal sealed class Fnv1aHasher
{
    internal static uint ComputeHash(string str)
    {
        // Null returns 0 without entering the loop.
        if (str == null)
        {
            return 0;
        }

        const uint fnvPrime = 16777619;
        const uint fnvOffsetBasis = 2166136261;

        var hash = fnvOffsetBasis;

        for (var i = 0; i < str.Length; i++)
        {
            hash = (str[i] ^ hash) * fnvPrime;
        }

        return hash;
    }
}
