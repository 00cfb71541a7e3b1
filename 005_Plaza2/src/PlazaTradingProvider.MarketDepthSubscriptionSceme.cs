/*
 * Message wrapping a SecurityFilter, always built on
 * SchemeType.EnsureMarketDepthSubscriptionScema; ToString shows the filter.
 */
using BRARIVIA.Plaza2.Schemas;
using OBVENO.DataFeedsCore;

internal sealed class SecurityFilterMessage(SecurityFilter filter) : Message(SchemeType.EnsureMarketDepthSubscriptionScema)
{
    private readonly SecurityFilter _filter = filter;

    public SecurityFilter GetFilter() => this._filter;

    public override string ToString() => $"{nameof(SecurityFilterMessage)}(Sceme = {this.GetFilter()})";
}
