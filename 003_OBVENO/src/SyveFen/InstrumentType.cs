/*
 * Splits instruments into Russian and American market groups.
 */
namespace SyveFen
{
    public enum InstrumentType
    {
        Russia,
        America
    }
}
