/*
 * Holds six integer limits in per-second and Ms200 groups, each with total, other and BtcEth
 * values.
 */
namespace BRARIVIA.Ftx;

public class RateLimitInfo
{
    public int SecondTotalLimit { get; set; }
    public int SecondOtherLimit { get; set; }
    public int SecondBtcEthLimit { get; set; }
        
    public int Ms200TotalLimit { get; set; }
    public int Ms200OtherLimit { get; set; }
    public int Ms200BtcEthLimit { get; set; }
}
