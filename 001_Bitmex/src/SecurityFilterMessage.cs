/*
 * A response tagged with the SecurityFilter channel that holds one filter, which stays null until
 * SetSecurityFilter is called.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Bitmex.SystemMessages;

internal sealed class SecurityFilterMessage : BaseResponse
{
	public SecurityFilterMessage() : base(MessageChannelTypes.SecurityFilter) { }
	private SecurityFilter _filter;

	public SecurityFilter GetSecurityFilter()
	{
		return _filter;
	}

	public void SetSecurityFilter(SecurityFilter filter)
	{
		_filter = filter;
	}
}
