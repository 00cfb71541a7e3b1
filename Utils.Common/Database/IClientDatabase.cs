namespace Utils.Common.Database
{
	using System;
	using LinqToDB.Data;
	using Utils.Common.Logging;

	/// <summary>
	/// A database reached through connections of one type.
	/// </summary>
	public interface IClientDatabase<out TConnection> : ILoggerSource
		where TConnection : DataConnection
	{
		/// <summary>
		/// Runs the action on a new connection, closed afterwards.
		/// </summary>
		void Init(Action<TConnection> action);

		void CreateTables();
	}
}
