using BRARIVIA.Sbe.Base;

namespace BRARIVIA.Sbe.IR
{
	/// <summary>
	/// How a token's value is laid out: its primitive kind and byte order.
	/// </summary>
	public sealed class Encoding
	{
		public PrimitiveType PrimitiveType { get; set; }

		public ByteOrder ByteOrder { get; set; }
	}
}
