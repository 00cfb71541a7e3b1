/*
 * Passes raw SBE buffers through as byte arrays without encoding them, and gives each contract its
 * own serialization context.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage.Serialization;

sealed class DirectBufferSerializer2 : IDirectBufferToBytesSerializer
{
	private readonly ISbeMessageHeaderWrapper headerWrapper;

	public DirectBufferSerializer2(ISbeMessageHeaderWrapper headerWrapper)
	{
		this.headerWrapper = headerWrapper ?? throw new ArgumentNullException(nameof(headerWrapper));
	}

	public ISerializationContext CreateContext(Contract contract) => new ContractSerializationContext(contract);

	/// <summary>
	/// Returns the buffer's own byte array, not a new encoding, and append is always false.
	/// </summary>
	public byte[] Serialize(ISerializationContext context, DirectBuffer obj, out bool append)
	{
		append = false;
		return obj.Buffer;
	}

	/// <summary>
	/// Wraps the whole array as one buffer, and a null array throws.
	/// </summary>
	public DirectBuffer DeserializeSingle(ISerializationContext context, byte[] byteArray) =>
		byteArray != null ? new DirectBuffer(byteArray) : throw new ArgumentNullException(nameof(byteArray));

	public IEnumerable<DirectBuffer> Deserialize(ISerializationContext context, byte[] byteArray)
	{
		if (byteArray == null)
			throw new ArgumentNullException(nameof(byteArray));

		// The input is read as exactly one message, so this always yields a single item.
		yield return new DirectBuffer(byteArray);
	}
}
