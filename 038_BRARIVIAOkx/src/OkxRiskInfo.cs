/// <summary>
/// Risk details for this exchange, which always allow the margin type to be changed.
/// </summary>
internal sealed record OkxRiskInfo : global::OBVENO.DataFeedsCore.RiskInfo
{
    public override bool CanChangeMarginType
    {
        get
        {
            return true;
        }
    }
} 
