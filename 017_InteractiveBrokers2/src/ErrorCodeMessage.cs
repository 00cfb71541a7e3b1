/*
 * Carries an error report as an id, a numeric code and text, tagged ErrorCode; each field stays
 * settable after construction, and ToString joins all three into one line.
 */
#region using

using BRARIVIA.InteractiveBrokers2;
using static BRARIVIA.InteractiveBrokers2.IbMessage.MessageTypes;

#endregion

internal sealed class ErrorCodeMessage : IbMessage
{
	private int _id;
	private int _code;
	private string _errorMessage;

	public ErrorCodeMessage(int id, int code, string errorMessage)
	{
		SetId(id);
		SetCode(code);
		SetMessage(errorMessage);

		MessageType = MessageTypes.ErrorCode;
	}
	
	public int GetId() => _id;
	public void SetId(int id) => _id = id;
	public int GetCode() => _code;
	public void SetCode(int code) => _code = code;
	public string GetMessage() => _errorMessage;
	public void SetMessage(string message) => _errorMessage = message;
	
	#region Public methods

	/// <summary>
	/// Reads through the getters, so values changed by the setters after construction show up here.
	/// </summary>
	public override string ToString() => $"{MessageType}: Id = {GetId()}, Error Code = {GetCode()}, {GetMessage()}";

	#endregion
}
