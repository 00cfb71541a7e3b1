namespace Utils.Common
{
	using System;

	/// <summary>
	/// Base of a class that holds nothing of its own to release.
	/// </summary>
	public abstract class Disposable : IDisposable
	{
		public void Dispose() => GC.SuppressFinalize(this);
	}
}
