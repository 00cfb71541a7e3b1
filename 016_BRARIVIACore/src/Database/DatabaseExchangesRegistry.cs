/*
 * Keeps an in-memory exchange registry in step with the Exchange and WorkingTime tables.
 * Construction and Refresh both load through Database.Init. Each stored exchange is matched by Id
 * to a registered one, whose fields are overwritten by CopyTo, or else added as new, and its
 * working times are replaced by the rows carrying its ExchangeId. Save writes one exchange and
 * rewrites its working times inside a single Database.Update call.
 */
using Utils.Common.Logging;
using LinqToDB;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Database;

public sealed class DatabaseExchangesRegistry : BaseExchangesRegistry
{
    #region Fields

    private readonly IClientDatabase<ClientDatabaseConnection> database;

    #endregion

    #region ctor

    public DatabaseExchangesRegistry(IClientDatabase<ClientDatabaseConnection> database)
    {
        if (database == null)
            throw new ArgumentNullException(nameof(database));

        this.database = database;

        this.Database.Init(this.Init);
    }

    #endregion

    public IClientDatabase<ClientDatabaseConnection> Database => this.database;

    public override void Refresh()
    {
        this.Database.Init(this.Init);
    }

    private void Init(ClientDatabaseConnection db)
    {
        this.Database.LogInfo("костыль-трубыль - начало");
        this.InitInternal(db);
        this.Database.LogInfo("костыль-трубыль - конец");
    }

    private void InitInternal(ClientDatabaseConnection db)
    {
        var exchanges = db.Exchanges.ToArray();
        var workingTimes = db.WorkingTimes.ToArray();

        foreach (var exchange2 in exchanges)
        {
            // A registered exchange keeps its object identity, so existing references to it see
            // the reloaded values, and only an unknown Id adds the loaded instance.
            var exchange = this.TryGetExchangeById(exchange2.Id);
            if (exchange == null)
                exchange = exchange2;
            else
                ((Exchange)exchange2).CopyTo(exchange);
            var wt = new List<WorkingTime>();
            foreach (var time in workingTimes.Where(t => t.ExchangeId == exchange.Id))
            {
                wt.Add(time);
            }
            exchange.WorkingTimes = wt;
            if (exchange == exchange2)
                Add(exchange2);
        }
    }

    public override void Save(Exchange exchange)
    {
        if (exchange == null)
            throw new ArgumentNullException(nameof(exchange));

        Database
            .Update(db =>
            {
                // An Id of 0 skips the delete. Otherwise the stored working times are removed and
                // then all current ones are reinserted.
                if (exchange.Id != 0)
                    db.WorkingTimes
                        .Delete(t => t.ExchangeId == exchange.Id);

                db.InsertWithIdentityOrUpdate(exchange, Add);
                foreach (var workingTime in exchange.WorkingTimes)
                {
                    // Resetting Id to 0 makes every working time be written as a new row, linked
                    // to the exchange's Id after the exchange itself was written.
                    workingTime.Id = 0;
                    workingTime.ExchangeId = exchange.Id;
                    db.InsertWithIdentityOrUpdate(workingTime);
                }
            });
    }
}
