/*
 * Carries one execution report: the request id, the contract and the execution record, tagged with
 * the ExecDetails message type. The constructor stores all three through the public setters, which
 * callers can also use afterwards to replace any of them. ToString prints the tag followed by each
 * value in that order.
 */
using BRARIVIA.InteractiveBrokers2;

internal sealed class ExecDetailsMessage : IbMessage
{
	public ExecDetailsMessage(int reqId, IBApi.Contract contract, IBApi.Execution execution)
	{
		this.SetRequestId(reqId);
		this.SetContract(contract);
		this.SetExecution(execution);
		base.MessageType = IbMessage.MessageTypes.ExecDetails;
	}

	public int GetRequestId()
	{
		return this._reqId;
	}

	public void SetRequestId(int reqId)
	{
		this._reqId = reqId;
	}

	public IBApi.Contract GetContract()
	{
		return this._contract;
	}

	public void SetContract(IBApi.Contract contract)
	{
		this._contract = contract;
	}

	public IBApi.Execution GetExecution()
	{
		return this._execution;
	}

	public void SetExecution(IBApi.Execution execution)
	{
		this._execution = execution;
	}

	public override string ToString()
	{
		return string.Format("{0}: reqId={1}, contract={2}, execution={3}", new object[]
		{
			base.MessageType,
			this.GetRequestId(),
			this.GetContract(),
			this.GetExecution()
		});
	}

	private int _reqId;

	private IBApi.Contract _contract;

	private IBApi.Execution _execution;
}
