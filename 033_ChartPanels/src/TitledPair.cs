/// <summary>
/// A value shown under a title, e.g. a sample text under its language's name.
/// </summary>
internal sealed class TitledPair<TTitle, TValue>
{
	public TitledPair(TTitle title, TValue value)
	{
		Title = title;
		Value = value;
	}

	public TTitle Title { get; }

	public TValue Value { get; }
}
