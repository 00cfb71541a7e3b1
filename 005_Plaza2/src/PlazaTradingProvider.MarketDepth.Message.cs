/*
 * Message that carries a SchemeType, while the base Message always receives
 * SchemeType.EnsureMarketDepthSubscriber.
 */
using BRARIVIA.Plaza2.Schemas;

internal sealed class SchemeTypeMessage(SchemeType type) : Message(SchemeType.EnsureMarketDepthSubscriber)
{
    private readonly SchemeType _replImplType = type;

    public SchemeType GetSchemeType() => this._replImplType;

    public override string ToString() => $"EnsureMarketDepthSubscriber(type = {this.GetSchemeType()})";
}
