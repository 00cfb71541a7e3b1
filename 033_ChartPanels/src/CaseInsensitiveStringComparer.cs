/*
 * Equality and hashing both use invariant-culture ignore-case rules, so strings that compare equal
 * also hash alike in dictionaries.
 */
using System;
using System.Collections.Generic;

internal sealed class CaseInsensitiveStringComparer : IEqualityComparer<string> {
    public bool Equals(string first, string second) {
        return string.Compare(first, second, StringComparison.InvariantCultureIgnoreCase) == 0;
    }

    public int GetHashCode(string value) {
        return StringComparer.InvariantCultureIgnoreCase.GetHashCode(value);
    }
}
