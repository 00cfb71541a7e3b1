/*
 * Builds integer sequences from a seed. Keys XORs each Mix value with the seed and with constants,
 * stopping after seven; a seed of 3 gives three keys, zero or less gives seven.
 */
using System.Collections.Generic;

internal static class SequenceGenerator {
  internal static IEnumerable<int> Keys(int seed) {
    int remaining = 7;
    foreach (int value in Mix(seed)) {
      int key = value ^ seed;
      if ((key & 3) == 0)
        key ^= -2045857824;
      remaining--;
      if ((key & 15) == 0)
        key ^= 1756522497;
      yield return key;
      if (remaining == 0)
        yield break;
    }
  }

  internal static IEnumerable<int> Doublings() {
    int value = 1;
    while (true) {
      yield return value;
      value += value;
      if (value == 64)
        value = 5;
    }
  }

  internal static IEnumerable<int> Mix(int count) {
    int previous = 0;
    int current = 1;
    foreach (int step in Doublings()) {
      yield return current;
      if (--count == 0)
        yield break;
      int last = current;
      // Precedence makes this (last + previous + count) XOR (838743715 + step), wrapping on
      // overflow.
      current = last + previous + count ^ 838743715 + step;
      previous = last;
    }
  }
}
