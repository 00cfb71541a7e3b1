/*
 * Gives a symbol mapper a compiled pattern and a fixed alias table, both read through
 * EmbeddedTextResolver. It also answers the base class's two hooks: alias lookup by exact pair and
 * the second character of a value.
 */
using System.Collections.Generic;
using Utils.Common.Collections;
using BRARIVIA.Crypto;

internal sealed class RegexKeyMapper : SymbolMapperBase {
    private readonly Dictionary<string, string> _translateTable = new Dictionary<string, string> {
        {EmbeddedTextResolver.GetString(-1261791382), EmbeddedTextResolver.GetString(-1261791374)},
        {EmbeddedTextResolver.GetString(-1261791366), EmbeddedTextResolver.GetString(-1261791422)},
        {EmbeddedTextResolver.GetString(-1261791414), EmbeddedTextResolver.GetString(-1261791406)},
        {EmbeddedTextResolver.GetString(-1261791398), EmbeddedTextResolver.GetString(-1261791582)},
        {EmbeddedTextResolver.GetString(-1261791574), EmbeddedTextResolver.GetString(-1261791566)},
        {EmbeddedTextResolver.GetString(-1261791558), EmbeddedTextResolver.GetString(-1261791614)},
        {EmbeddedTextResolver.GetString(-1261791606), EmbeddedTextResolver.GetString(-1261791598)},
        {EmbeddedTextResolver.GetString(-1261791590), EmbeddedTextResolver.GetString(-1261791518)},
        {EmbeddedTextResolver.GetString(-1261791510), EmbeddedTextResolver.GetString(-1261791502)},
        {EmbeddedTextResolver.GetString(-1261791494), EmbeddedTextResolver.GetString(-1261791551)},
        {EmbeddedTextResolver.GetString(-1261791543), EmbeddedTextResolver.GetString(-1261791536)},
        {EmbeddedTextResolver.GetString(-1261791528), EmbeddedTextResolver.GetString(-1261791697)}
    };
    public RegexKeyMapper()
        : base(new System.Text.RegularExpressions.Regex(EmbeddedTextResolver.GetString(-1261791689), System.Text.RegularExpressions.RegexOptions.Compiled)) {
    }
    /// <summary>
    /// This is an ordinal, case-sensitive dictionary lookup on the pair as given, and the
    /// TryGetValue extension's result for an absent key is passed back unchanged.
    /// </summary>
    protected override string LookupAlias(string pair) {
        return this._translateTable.TryGetValue(pair);
    }
    /// <summary>
    /// Takes index 1, so a value shorter than two characters throws IndexOutOfRangeException; for
    /// "ab" the result is "b".
    /// </summary>
    protected override string GetSecondCharacter(string value) {
        return value[1].ToString();
    }
}
