/*
 * Declares the shared field layout for deal tables as static Field descriptors: isin_id, the deal,
 * sell and buy ids, moment, price, xamount and nosystem. Each derived scheme adds these to itself
 * in a fixed order. Derived classes supply the scheme type, stream and table name, while the
 * stream name is built from ConstString.Replication.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
	using Utils.Common;

	public abstract class BaseTradesTable : Scheme
	{
		public static readonly Field IsinId = new Field("isin_id", $"{LongFieldSize + 1}b");
		public static readonly Field Id = new Field("id_deal", ShortFieldSize);
		public static readonly Field IdSell = new Field("id_deal_sell", ShortFieldSize);
		public static readonly Field IdBuy = new Field("id_deal_buy", ShortFieldSize);
		public static readonly Field Time = new Field("moment", "t");
		public static readonly Field Price = new Field("price", "d19.5");
		public static readonly Field Volume = new Field("xamount", ShortFieldSize);
		public static readonly Field NoSystem = new Field("nosystem", "b");

		protected BaseTradesTable(SchemeType type, Stream stream, string table) : base(type, stream, table, $"DEALS_{ConstString.Replication}")
		{
			// The registration order differs from the declaration order: IdSell and IdBuy come
			// after Volume.
			this.AddRange(new[] { IsinId, Id, Time, Price, Volume, IdSell, IdBuy, NoSystem });
		}
	}
}
