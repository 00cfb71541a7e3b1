/*
 * Scales integer price values, either to an integer in a chosen direction or to a decimal.
 */
namespace OBVENO.Types
{
    public interface IPriceScaler
    {
        int ScaleValue { get; }

        bool ScaleToLower { get; }

        int Scale(int value, bool toLower);

        decimal Scale(int value);
    }
}
