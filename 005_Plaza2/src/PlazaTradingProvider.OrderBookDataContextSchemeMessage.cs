/*
 * Message carrying a requested SchemeType; the base Message always receives
 * SchemeType.EnsureMarketDepthReplScheme, whatever value is carried.
 */
using BRARIVIA.Plaza2.Schemas;

internal sealed class SchemeRequestMessage(SchemeType schemeType)
    : Message(SchemeType.EnsureMarketDepthReplScheme)
{
    private readonly SchemeType _schemeType = schemeType;

    public SchemeType GetSchemeType() => this._schemeType;

    public override string ToString() => $"EnsureMarketDepthReplSchemeMessage(SchemaType = {this.GetSchemeType()})";
}
