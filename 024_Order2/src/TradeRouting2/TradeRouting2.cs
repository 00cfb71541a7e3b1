/*
 * Two protobuf-net message contracts: a request naming a start date, optional end date, account
 * ids, a snapshot filter and caps on status counts, and a report holding a list of order statuses
 * plus two flags named for those caps. Optional scalars are kept in nullable backing fields, so
 * "never set" stays distinct from false or zero. Each such property has a ShouldSerialize/Reset
 * pair, which protobuf-net checks before writing the field. Unset getters return the type's
 * default.
 */
using System.Collections.Generic;
using Order2;
using ProtoBuf;

namespace TradeRouting2;

[ProtoContract]
public class HistoricalOrdersReport : IExtensible
{
	/// <summary>
	/// Holds fields not declared here that were read during deserialization, so they survive a
	/// read-then-write round trip.
	/// </summary>
	private IExtension extensionObject;

	/// <summary>
	/// Null means the field was never set or was reset. It is then left out of the output even
	/// though the getter reports false.
	/// </summary>
	private bool? orderStatusLimitReached;

	private bool? transactionStatusLimitReached;

	private readonly List<OrderStatus> orderStatuses = new List<OrderStatus>();

	[ProtoMember(1, Name = "order_statuses")]
	public List<OrderStatus> OrderStatuses => orderStatuses;

	[ProtoMember(2, Name = "order_status_limit_reached")]
	public bool OrderStatusLimitReached
	{
		get
		{
			bool? flag = orderStatusLimitReached;
			// Collapses the three states to two: null and false both read as false, so only
			// ShouldSerializeOrderStatusLimitReached tells them apart.
			return flag != null && flag.GetValueOrDefault();
		}
		set
		{
			orderStatusLimitReached = value;
		}
	}

	/// <summary>
	/// protobuf-net finds this by its ShouldSerialize-plus-property-name pattern and skips member 2
	/// when it returns false.
	/// </summary>
	public bool ShouldSerializeOrderStatusLimitReached()
	{
		return orderStatusLimitReached.HasValue;
	}

	public void ResetOrderStatusLimitReached()
	{
		orderStatusLimitReached = null;
	}

	[ProtoMember(3, Name = "transaction_status_limit_reached")]
	public bool TransactionStatusLimitReached
	{
		get
		{
			bool? flag = transactionStatusLimitReached;
			return flag != null && flag.GetValueOrDefault();
		}
		set
		{
			transactionStatusLimitReached = value;
		}
	}

	public bool ShouldSerializeTransactionStatusLimitReached()
	{
		return transactionStatusLimitReached.HasValue;
	}

	public void ResetTransactionStatusLimitReached()
	{
		transactionStatusLimitReached = null;
	}

	/// <summary>
	/// Explicit interface implementation. With createIfMissing false, no extension store is
	/// allocated when none exists.
	/// </summary>
	IExtension IExtensible.GetExtensionObject(bool createIfMissing)
	{
		return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	public HistoricalOrdersReport()
	{
	}
}

[ProtoContract]
public class HistoricalOrdersRequest : IExtensible
{
	private IExtension extensionObject;

	/// <summary>
	/// Not nullable because the field is marked required. It is always written, even when it is 0.
	/// </summary>
	private long fromDate;

	private long? toDate;

	private int[] accountIds;

	private bool? includeCrossOrders;

	private OrderSnapshotFilter orderSnapshotFilter;

	private uint? maxOrderStatusCount;

	private uint? maxTransactionStatusCount;

	/// <summary>
	/// ZigZag encoding keeps small negative values short on the wire.
	/// </summary>
	[ProtoMember(1, Name = "from_date", DataFormat = DataFormat.ZigZag, IsRequired = true)]
	public long FromDate
	{
		get
		{
			long num = fromDate;
			return num;
		}
		set
		{
			fromDate = value;
		}
	}

	[ProtoMember(2, Name = "to_date", DataFormat = DataFormat.ZigZag)]
	public long ToDate
	{
		get
		{
			long? num = toDate;
			// An unset end date reads as 0, so callers must use ShouldSerializeToDate to tell it
			// from an explicit 0.
			return num.GetValueOrDefault();
		}
		set
		{
			toDate = value;
		}
	}

	public bool ShouldSerializeToDate()
	{
		return toDate.HasValue;
	}

	public void ResetToDate()
	{
		toDate = null;
	}

	/// <summary>
	/// The array reference is stored as given, not copied. Elements are ZigZag-encoded.
	/// </summary>
	[ProtoMember(3, Name = "account_ids", DataFormat = DataFormat.ZigZag)]
	public int[] AccountIds
	{
		get
		{
			int[] array = accountIds;
			return array;
		}
		set
		{
			accountIds = value;
		}
	}

	[ProtoMember(4, Name = "include_cross_orders")]
	public bool IncludeCrossOrders
	{
		get
		{
			bool? flag = includeCrossOrders;
			return flag != null && flag.GetValueOrDefault();
		}
		set
		{
			includeCrossOrders = value;
		}
	}

	public bool ShouldSerializeIncludeCrossOrders()
	{
		return includeCrossOrders.HasValue;
	}

	public void ResetIncludeCrossOrders()
	{
		includeCrossOrders = null;
	}

	[ProtoMember(5, Name = "order_snapshot_filter")]
	public OrderSnapshotFilter OrderSnapshotFilter
	{
		get
		{
			OrderSnapshotFilter result = orderSnapshotFilter;
			return result;
		}
		set
		{
			orderSnapshotFilter = value;
		}
	}

	[ProtoMember(6, Name = "max_order_status_count")]
	public uint MaxOrderStatusCount
	{
		get
		{
			uint? num = maxOrderStatusCount;
			return num.GetValueOrDefault();
		}
		set
		{
			maxOrderStatusCount = value;
		}
	}

	public bool ShouldSerializeMaxOrderStatusCount()
	{
		uint? num = maxOrderStatusCount;
		return num.HasValue;
	}

	public void ResetMaxOrderStatusCount()
	{
		maxOrderStatusCount = null;
	}

	[ProtoMember(7, Name = "max_transaction_status_count")]
	public uint MaxTransactionStatusCount
	{
		get
		{
			uint? num = maxTransactionStatusCount;
			return num.GetValueOrDefault();
		}
		set
		{
			maxTransactionStatusCount = value;
		}
	}

	/// <summary>
	/// False until the setter runs, so a default request writes neither count cap.
	/// </summary>
	public bool ShouldSerializeMaxTransactionStatusCount()
	{
		uint? num = maxTransactionStatusCount;
		return num.HasValue;
	}

	public void ResetMaxTransactionStatusCount()
	{
		maxTransactionStatusCount = null;
	}

	IExtension IExtensible.GetExtensionObject(bool createIfMissing)
	{
		return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}
}
