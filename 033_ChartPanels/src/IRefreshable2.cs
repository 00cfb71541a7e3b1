/// <summary>
/// One parameterless Update call.
/// </summary>
internal interface IRefreshable2
{
	void Update();
}
