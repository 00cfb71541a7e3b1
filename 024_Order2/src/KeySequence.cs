/*
 * Produces up to seven integer keys from a seed. Steps supplies an endless counter to Series,
 * whose values Keys XORs with the seed and then with fixed masks when the low bits are zero.
 */
using System.Collections.Generic;

#pragma warning disable 1591

// ReSharper disable All

internal static class KeySequence
{
    internal static IEnumerable<int> Keys(int seed)
    {
        var remaining = 7;
        // The seed also serves as the Series count, so a seed of 0 or less never ends Series. Only
        // the seven-key limit here stops it.
        foreach (var value in Series(seed))
        {
            var key = value ^ seed;
            if ((key & 3) == 0)
                key ^= -2045857824;

            remaining--;
            if ((key & 0xF) == 0)
                key ^= 1756522497;

            yield return key;

            // remaining drops before the yield but is checked after it, so exactly seven keys come
            // out when Series supplies enough values.
            if (remaining == 0)
                yield break;
        }
    }

    internal static IEnumerable<int> Series(int count)
    {
        var previous = 0;
        var current = 1;
        foreach (var step in Steps())
        {
            yield return current;

            count--;
            // count is checked after the first yield, so a count of 1 yields a single value.
            if (count == 0)
                yield break;

            var last = current;
            current = (last + previous + count) ^ (838743715 + step);
            previous = last;
        }
    }

    internal static IEnumerable<int> Steps()
    {
        var step = 1;
        while (true)
        {
            yield return step;

            step += step;
            // The sequence runs 1, 2, 4, ... 32, then restarts at 5, 10, 20, and so on.
            if (step == 64)
                step = 5;
        }
    }
}
