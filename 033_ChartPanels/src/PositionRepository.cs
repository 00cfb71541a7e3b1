/*
 * Stores positions keyed by account and security identifier, and resolves each position's
 * Portfolio and Security from the portfolio and security repositories. The constructor registers
 * those two mappings. TryGetPosition rebuilds the key that GetKey defines, in the same
 * account-then-security order, and GetPositionsByAccount filters all items by account.
 */
using OBVENO.DataFeedsCore;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;

using Utils.Common.Logging;

[Guid("4D221541-7345-4D28-98DD-43ABECF728F0")]
sealed class PositionRepository : PersistentStore<Position>, IPositionCollection, IItemCollection<Position>, IDataFeedBase, ILoggerSource
{
    public PositionRepository( IEntityResolver resolver ) : base( resolver, 1 ) {
        LoggerName = EmbeddedStringLoader.Lookup(1805347738);

        var position = ParameterExpression.Parameter( typeof( Position ), EmbeddedStringLoader.Lookup( 1805344568 ) );

        // The lambda is built by hand as an expression tree that selects the Portfolio getter. Its
        // value comes from the portfolio repository, looked up by the position's AccountID.
        this.GetPropertyMapping(Expression.Lambda<Func<Position, Portfolio>>(
            Expression.Property(position, typeof(Position).GetMethod("get_Portfolio", Type.EmptyTypes)), position))
            .From<IPortfolioRepository>((item, portfolios) => ((IKeyedLookup<string, Portfolio>)portfolios).GetValue(item.AccountID));

        // A fresh parameter serves the second expression tree, which maps Security through the
        // security repository by SecurityId.
        position = ParameterExpression.Parameter( typeof( Position ), EmbeddedStringLoader.Lookup( 1805344568 ) );

        this.GetPropertyMapping( Expression.Lambda<Func<Position, Security>>(
            Expression.Property(position, typeof(Position).GetMethod("get_Security", Type.EmptyTypes)), position))
            .From<ISecurityRepository>( (item, securities) => ((IKeyedLookup<string, Security>)securities).GetValue( item.SecurityId ) );

    }

    protected override IEntryKey GetKey( Position position )
        => new CompositeKey<string, string>( position.AccountID, position.SecurityId );

    /// <summary>
    /// Scans every item and returns an array copy; an unknown account gives an empty array.
    /// </summary>
    public IReadOnlyCollection<Position> GetPositionsByAccount( string accountId )
        => Items.Where( item => item.AccountID == accountId ).ToArray();
    public bool TryGetPosition( string accountId, string securityId, out Position position )
        => TryGetByKey( new CompositeKey<string, string>( accountId, securityId ), out position );
}
