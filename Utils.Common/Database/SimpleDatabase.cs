namespace Utils.Common.Database
{
	using System;
	using LinqToDB.Data;
	using Utils.Common.Logging;

	/// <summary>
	/// A database given by a provider name and a connection string; each piece of work gets a
	/// connection of its own.
	/// </summary>
	public abstract class SimpleDatabase<TConnection> : BaseLoggerSource, IClientDatabase<TConnection>
		where TConnection : DataConnection
	{
		public string ProviderName { get; set; }

		public string ConnectionString { get; set; }

		public void Init(Action<TConnection> action)
		{
			using var connection = CreateConnection();
			action(connection);
		}

		public abstract void CreateTables();

		protected abstract TConnection CreateConnection();
	}
}
