/*
 * Message pairing a SchemeType with a Security, while the base Message always receives
 * SchemeType.EnsureMarketDepthProcessorScemaSubscriptionRequest. ToString shows only the security.
 */
using BRARIVIA.Plaza2.Schemas;
using OBVENO.DataFeedsCore;

internal sealed class SecurityMessage2(SchemeType schemeType, Security security) : Message(SchemeType.EnsureMarketDepthProcessorScemaSubscriptionRequest)
{
    private readonly SchemeType _schemeType = schemeType;
    private readonly Security _security = security;

    public SchemeType GetSchemeType() => this._schemeType;
    public Security GetSecurity() => this._security;

    public override string ToString() => $"{nameof(SecurityMessage2)}(Security = {this.GetSecurity()})";
}
