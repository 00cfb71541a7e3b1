// The stream's push classes import this namespace and call nothing from it: the interface they
// implement, IConvertibleData, is found in BRARIVIA.Phemex, where the converter and the responses
// see it too. So this only makes the namespace exist.

namespace BRARIVIA.Phemex.ApiMessages.Pushes
{
	internal static class Namespace
	{
	}
}
