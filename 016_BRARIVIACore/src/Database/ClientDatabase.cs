/*
 * Builds client connections from the provider name and connection string, and routes table
 * creation through Init to TryCreateTables.
 */
using Utils.Common.Database;

namespace BRARIVIA.Core.Database;

public class ClientDatabase : SimpleDatabase<ClientDatabaseConnection>, IClientDatabase<ClientDatabaseConnection>
{
    protected override ClientDatabaseConnection CreateConnection()
    {
        return new(ProviderName, ConnectionString);
    }

    public override void CreateTables()
    {
        Init(t => t.TryCreateTables());
    }
}
