/*
 * Defines the orders_aggr table layout for aggregated order-book schemes, with isin_id, moment,
 * price, quantity and dir fields that the constructor registers in that order. Derived classes
 * pass only the scheme type and stream; the table and stream names are fixed here.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
	using Utils.Common;

	public abstract class FortsAggrTable : Scheme
	{
		public static readonly Field IsinId = new Field("isin_id", $"{LongFieldSize + 1}b");
		public static readonly Field Time = new Field("moment", "t");
		public static readonly Field Price = new Field("price", "d19.5");
		public static readonly Field Volume = new Field("quantity", ShortFieldSize);
		public static readonly Field Direction = new Field("dir", "i2");

		protected FortsAggrTable(SchemeType type, Stream stream) : base(type, stream, "orders_aggr", $"DEALS_{ConstString.Replication}")
		{
			this.AddRange(new[] { IsinId, Time, Price, Volume, Direction });
		}
	}
}
