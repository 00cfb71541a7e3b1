/*
 * Pairs a leverage value with whether the margin is isolated.
 */
namespace BRARIVIA.Bitget.Common;

public class BitgetCurrentLeverage
{
    public bool IsIsolated { get; set; }

    public int CurrentLeverage { get; set; }
}
