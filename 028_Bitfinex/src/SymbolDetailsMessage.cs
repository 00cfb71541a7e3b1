using System.Collections.Generic;
using BRARIVIA.Bitfinex.SystemMessages;

/// <summary>
/// Message that carries the symbol details, set and read through the accessors.
/// </summary>
internal sealed class SymbolDetailsMessage : BaseResponse
{
    private List<SymbolDetails2> symbolDetails;

    public SymbolDetailsMessage() : base(MessageChannelTypes.SymbolDetails)
    {
    }

    public List<SymbolDetails2> GetSymbolDetails()
    {
        return symbolDetails;
    }

    public void SetSymbolDetails(List<SymbolDetails2> value)
    {
        this.symbolDetails = value;
    }
}
