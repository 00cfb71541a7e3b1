/*
 * Message whose type is always SearchSecurities and which carries the SecurityFilter to search
 * with. A null filter is rejected in the constructor. ToString writes "type,filter" using the
 * filter's own ToString.
 */
using System;
using OBVENO.DataFeedsCore;
using BRARIVIA.IQFeed;

internal sealed class SearchSecuritiesMessage : IqFeedMessage
{
    private SecurityFilter _filter;

    public SearchSecuritiesMessage(SecurityFilter filter)
    {
        if (filter == null)
            throw new ArgumentNullException("filter");

        SetFilter(filter);
        MessageType = IqFeedMessageTypes.SearchSecurities;
    }

    public SecurityFilter GetFilter() => _filter;

    public void SetFilter(SecurityFilter filter) => _filter = filter;

    public override string ToString()
    {
        return $"{MessageType},{GetFilter()}";
    }
}
