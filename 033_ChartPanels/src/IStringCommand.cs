/// <summary>
/// Handles a single string through Process.
/// </summary>
internal interface IStringCommand
{
	void Process(string p0);
}
