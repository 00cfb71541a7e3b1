namespace Utils.Common
{
	/// <summary>
	/// A source of ids, each one more than the last.
	/// </summary>
	public interface IIdGenerator
	{
		long GetLong();

		int GetInt();

		string GetString();
	}
}
