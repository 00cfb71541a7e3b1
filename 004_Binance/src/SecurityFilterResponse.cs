/*
 * SecurityFilter-tagged response holding one SecurityFilter, which stays null until
 * SetSecurityFilter is called.
 */
using OBVENO.DataFeedsCore;

using BRARIVIA.Binance.SystemMessages;

internal sealed class SecurityFilterResponse : BaseResponse
{
    public SecurityFilterResponse() : base(MessageChannelTypes.SecurityFilter) { }

    private SecurityFilter _securityFilter;

    public SecurityFilter GetSecurityFilter() => _securityFilter;

    public void SetSecurityFilter(SecurityFilter securityFilter)
    {
        _securityFilter = securityFilter;
    }   
}
