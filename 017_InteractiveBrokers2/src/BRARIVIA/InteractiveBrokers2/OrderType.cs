namespace BRARIVIA.InteractiveBrokers2
{
	/// <summary>
	/// Order types as the broker names them; <see cref="ApiDataConverters"/> sends and reads the names.
	/// </summary>
	public enum OrderType
	{
		None,
		Market,
		Limit,
		Stop,
		StopLimit
	}
}
