/// <summary>
/// A base response that holds one typed result value, set and read through SetValue and GetValue.
/// </summary>
internal class ResponseHolder<T> : BRARIVIA.Bittrex.SystemMessages.BaseResponse
{
	protected ResponseHolder(BRARIVIA.Bittrex.SystemMessages.MessageChanelTypes chanelType) : base(chanelType)
	{
	}

	private T m_result;

	public T GetValue()
	{
		return m_result;
	}

	public void SetValue(T result)
	{
		m_result = result;
	}
}
