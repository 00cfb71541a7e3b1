namespace BRARIVIA.Sbe.Base;

// The SBE runtime's buffer under this part's namespace (BRARIVIA.Sbe.Base, beside ByteOrder), where this part's
// messages name it: 016's BRARIVIA.Core.Sbe.DirectBuffer.
public sealed class DirectBuffer : BRARIVIA.Core.Sbe.DirectBuffer
{
	public DirectBuffer(int capacity)
		: base(capacity)
	{
	}

	public DirectBuffer(byte[] buffer)
		: base(buffer)
	{
	}
}
