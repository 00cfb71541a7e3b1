/// <summary>
/// Internal interfaces pair an untyped enumerator with a typed one whose Current hides the object
/// version and which also releases resources; IStateSource reports a cgate State and whether it is
/// open.
/// </summary>
internal interface IEnumerableSource<T> : IEnumeratorProvider
{
	IGenericEnumerator<T> GetEnumerator();
}

internal interface IEnumeratorProvider
{
	IEnumerator2 CreateEnumerator();
}

internal interface IGenericEnumerator<T> : IEnumerator2, IReleasable
{
	new T Current();
}

internal interface IEnumerator2
{
	bool MoveNext();

	object Current();

	void Reset();
}

internal interface IReleasable
{
	void ReleaseResources();
}

internal interface IStateSource
{
	ru.micexrts.cgate.State CurrentState();

	bool IsOpen();
}
