/*
 * Holds one market depth row change for a request id: the row position, the operation and side
 * codes, price, size and market maker, tagged UpdateMktDepth. The codes are stored as received,
 * and nothing here interprets them.
 */
#region using

using BRARIVIA.InteractiveBrokers2;
using static BRARIVIA.InteractiveBrokers2.IbMessage.MessageTypes;

#endregion

internal sealed class MarketDepthUpdateMessage : IbMessage
{
	#region Fields

	private int _id;
	private int _position;
	private int _operation;
	private int _side;
	private int _size;
	private double _price;
	private string _marketMaker;

	#endregion

	/// <summary>
	/// Parameter order puts price before size, unlike the field and setter order, so callers
	/// passing positional arguments must follow this signature.
	/// </summary>
	public MarketDepthUpdateMessage(int id, int position, int operation, int side, double price, int size, string mm)
	{
		SetRequestId(id);
		SetPosition(position);
		SetOperation(operation);
		SetSide(side);
		SetSize(size);
		SetPrice(price);
		SetMarketMaker(mm);

		MessageType = UpdateMktDepth;
	}
	
    public int GetRequestId() => _id;
    public void SetRequestId(int id) => _id = id;
    public int GetPosition() => _position;
    public void SetPosition(int position) => _position = position;
    public int GetOperation() => _operation;
    public void SetOperation(int operation) => _operation = operation;
    public int GetSide() => _side;
    public void SetSide(int side) => _side = side;
    public int GetSize() => _size;
    public void SetSize(int size) => _size = size;
    public double GetPrice() => _price;
    public void SetPrice(double price) => _price = price;
    public string GetMarketMaker() => _marketMaker;
    public void SetMarketMaker(string marketMaker) => _marketMaker = marketMaker;

    public override string ToString()
    {
        // The verbatim string keeps the source indentation on each following line, so the output
        // spans several indented lines.
        return $@"{MessageType}:
        Id: {GetRequestId()}
        Position: {GetPosition()}
        Operation: {GetOperation()}
        Price: {GetPrice()}
        Size: {GetSize()}
        MM commission report: {GetMarketMaker()}
        Side: {GetSide()}";
    }
}
