namespace OBVENO.DataFeedsCore.Database
{
	using System;

	/// <summary>
	/// Opens a settings database and prepares it for use; disposing closes it.
	/// </summary>
	public interface IDatabaseManager : IDisposable
	{
		void Initialize();
	}
}
