/*
 * Wraps a request id and the contract details that came back for it into a message tagged
 * ContractDetails, which ToString renders as tag, id and details.
 */
using BRARIVIA.InteractiveBrokers2;

internal sealed class ContractDetailsMessage : IbMessage
{
	public ContractDetailsMessage(int reqId, IBApi.ContractDetails contractDetails)
	{
		this.SetRequestId(reqId);
		this.SetDetails(contractDetails);
		// The tag is fixed here; the setters can later replace the id or details but never the
		// tag.
		base.MessageType = IbMessage.MessageTypes.ContractDetails;
	}

	public int GetRequestId()
	{
		return this._reqId;
	}

	public void SetRequestId(int reqId)
	{
		this._reqId = reqId;
	}

	public IBApi.ContractDetails GetDetails()
	{
		return this._contractDetails;
	}

	public void SetDetails(IBApi.ContractDetails contractDetails)
	{
		this._contractDetails = contractDetails;
	}

	public override string ToString()
	{
		return string.Format("{0}: reqId={1}, contractDetails={2}", new object[]
		{
			base.MessageType,
			this.GetRequestId(),
			this.GetDetails()
		});
	}

	private int _reqId;

	private IBApi.ContractDetails _contractDetails;
}
