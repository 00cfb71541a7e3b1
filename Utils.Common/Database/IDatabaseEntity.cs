namespace Utils.Common.Database
{
	/// <summary>
	/// A row with a numeric identity; 0 until it is first stored.
	/// </summary>
	public interface IDatabaseEntity
	{
		long Id { get; set; }
	}
}
