/*
 * Response tagged with the SecurityFilter channel type that carries one SecurityFilter, stored by
 * SetFilter and read by GetFilter.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Bitfinex.SystemMessages;

internal sealed class SecurityFilterResponse : BaseResponse
{
    public SecurityFilterResponse() : base(MessageChannelTypes.SecurityFilter)
    {
    }

    private SecurityFilter securityFilter;

    public SecurityFilter GetFilter()
    {
        return securityFilter;
    }

    public void SetFilter(SecurityFilter value)
    {
        this.securityFilter = value;
    }
}
