using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider;

namespace OBVENO.DataFeedsCore.Database
{
    /// <summary>
    /// A settings database reached through a linq2db provider: Initialize opens the connection,
    /// which the data storage then reads through; disposing closes it.
    /// </summary>
    public sealed class DatabaseManager : IDatabaseManager
    {
        private readonly IDataProvider dataProvider;
        private readonly string connectionString;

        public DatabaseManager(IDataProvider dataProvider, string connectionString)
        {
            this.dataProvider = dataProvider;
            this.connectionString = connectionString;
        }

        public DataConnection Connection { get; private set; }

        public void Initialize()
        {
            Connection = new DataConnection(new DataOptions().UseConnectionString(dataProvider, connectionString));
            Connection.OpenDbConnection();
        }

        public void Dispose()
        {
            Connection?.Dispose();
            Connection = null;
        }
    }
}
