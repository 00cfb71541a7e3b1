/*
 * Groups the matching criteria of an order event rule: account ids, order and transaction status
 * codes, and a list of OrderEventFilter entries. The arrays are swapped out whole through their
 * setters and may be null. Filters is a get-only list that deserialization fills in place.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Rules1;

[ProtoContract]
public class OrderEventRule : IExtensible
{
    private IExtension extensionObject;

    private int[] accountIds;

    private uint[] orderStatus;

    private uint[] transactionStatus;

    private readonly List<OrderEventFilter> filters = new List<OrderEventFilter>();

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
        return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    /// <summary>
    /// ZigZag encodes each id as sint32, so a negative id takes a few bytes instead of the ten that
    /// a plain negative varint needs.
    /// </summary>
    [ProtoMember(1, Name = "account_id", DataFormat = DataFormat.ZigZag)]
    public int[] AccountIds
    {
        get
        {
            return this.accountIds;
        }
        set
        {
            this.accountIds = value;
        }
    }

    [ProtoMember(2, Name = "order_status", DataFormat = DataFormat.Default)]
    public uint[] OrderStatus
    {
        get
        {
            return this.orderStatus;
        }
        set
        {
            this.orderStatus = value;
        }
    }

    [ProtoMember(3, Name = "transaction_status", DataFormat = DataFormat.Default)]
    public uint[] TransactionStatus
    {
        get
        {
            return this.transactionStatus;
        }
        set
        {
            this.transactionStatus = value;
        }
    }

    [ProtoMember(4, Name = "filters", DataFormat = DataFormat.Default)]
    public List<OrderEventFilter> Filters => this.filters;
}
