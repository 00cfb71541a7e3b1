/*
 * Wraps a scheme type and a sequence number in an immutable message that exposes both through
 * getters.
 */
using BRARIVIA.Plaza2.Schemas;

internal sealed class SchemeMessage : Message
{
    private readonly SchemeType _scheme;
    private readonly long _sequence;

    /// <summary>
    /// The base always gets SchemeType.Null, and the real scheme is kept only in _scheme.
    /// </summary>
    public SchemeMessage(SchemeType scheme, long sequence) : base(SchemeType.Null)
    {
        _scheme = scheme;
        _sequence = sequence;
    }

    public SchemeType GetSchemeType()
    {
        return _scheme;
    }

    public long GetSequence()
    {
        return _sequence;
    }

    public override string ToString()
    {
        return $"Size: {GetSchemeType()}";
    }
}
