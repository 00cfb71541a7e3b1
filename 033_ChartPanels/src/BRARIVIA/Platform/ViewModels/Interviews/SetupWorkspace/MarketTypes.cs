/*
 * Market kinds with explicit values 0 to 3; USEUFutures is the default.
 */
namespace BRARIVIA.Platform.ViewModels.Interviews.SetupWorkspace
{
    public enum MarketTypes
    {
        USEUFutures = 0,
        Crypto = 1,
        MOEX = 2,
        Forex = 3
    }
}
