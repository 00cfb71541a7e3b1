/*
 * Begin and end markers for each message element, plus single markers for enum values, set choices
 * and encodings.
 */
namespace BRARIVIA.Sbe.IR
{
	public enum Signal
    {
        BeginMessage,
        EndMessage,
        BeginComposite,
        EndComposite,
        BeginField,
        EndField,
        BeginGroup,
        EndGroup,
        BeginEnum,
        ValidValue,
        EndEnum,
        BeginSet,
        Choice,
        EndSet,
        BeginVarData,
        EndVarData,
        Encoding
    }
}
