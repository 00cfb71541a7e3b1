/*
 * Ways that linked orders can depend on each other.
 */
namespace BRARIVIA.Bitmex.Rest.Enums
{
	internal enum OrderContingencyTypes
    {
        OneCancelsTheOther,
        OneTriggersTheOther,
        OneUpdatesTheOtherAbsolute,
        OneUpdatesTheOtherProportional
    } 
}
