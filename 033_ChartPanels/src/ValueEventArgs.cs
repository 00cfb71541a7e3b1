/*
 * Event arguments carrying one UpdateMode, fixed at construction and read through GetPayload.
 */
using System;

internal sealed class ValueEventArgs : EventArgs
{
	private readonly UpdateMode mode;
	public ValueEventArgs(UpdateMode mode)
	{
		this.mode = mode;
	}

	public UpdateMode GetPayload()
	{
		return this.mode;
	}
}
