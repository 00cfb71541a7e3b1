/// <summary>
/// A tab of a settings dialog that writes its pending edits back to its store when the dialog is
/// confirmed (DialogItemViewModelBase).
/// </summary>
internal interface IAsyncFlushable
{
	void Flush();
}
