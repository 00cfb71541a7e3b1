namespace Utils.Common.AutomaticUpdater
{
	/// <summary>
	/// Where the running program is: its executable (which an update or an elevated restart starts)
	/// and its folder.
	/// </summary>
	public interface IApplicationPathsProvider
	{
		string ExecutableFilePath { get; }

		string BaseDirectory { get; }
	}
}
