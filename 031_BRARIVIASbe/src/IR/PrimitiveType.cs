namespace BRARIVIA.Sbe.IR
{
	/// <summary>
	/// The unsigned integer kinds a header field is encoded as (OtfHeaderDecoder reads them through Util.UnsignedInt).
	/// </summary>
	public enum PrimitiveType
	{
		Uint8,
		Uint16,
		Uint32
	}
}
