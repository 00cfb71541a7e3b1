// The indicators name this namespace in a using; the filters they use stand in OBVENO.Indicators.
namespace OBVENO.Indicators.Filters
{
}
