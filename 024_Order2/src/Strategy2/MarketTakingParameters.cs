/*
 * Carries the parameters for a market-taking order as a protobuf-net message. All three fields are
 * marked required and use plain, non-nullable backing fields. Because of this, they are always
 * written, even when they hold zero. The type has no ShouldSerialize or Reset methods.
 */
using ProtoBuf;

namespace Strategy2;

[ProtoContract]
public class MarketTakingParameters : IExtensible
{
    IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
        Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);

    /// <summary>
    /// IsRequired makes protobuf-net write this field even when it holds the default of 0.0.
    /// </summary>
    [ProtoMember(1, IsRequired = true, Name = @"allocation_percent")]
    public double AllocationPercent
    {
        get => _allocationPercent;
        set => _allocationPercent = value;
    }
    
    [ProtoMember(2, IsRequired = true, Name = @"working_timeout")]
    public uint WorkingTimeout
    {
        get => _workingTimeout;
        set => _workingTimeout = value;
    }
    
    /// <summary>
    /// Stored as a raw uint and not as MarketTakingLimitOrderType. The value is not checked against
    /// the enum, so a value other than 1 or 2 passes through unchanged.
    /// </summary>
    [ProtoMember(3, IsRequired = true, Name = @"order_type")]
    public uint OrderType
    {
        get => _orderType;
        set => _orderType = value;
    }

    private IExtension _extensionObject;
    private double _allocationPercent;
    private uint _workingTimeout;
    private uint _orderType;

    [ProtoContract]
    public enum MarketTakingLimitOrderType
    {
        [ProtoEnum(Name = @"MARKET_TAKING_LIMIT_ORDER_TYPE_LMT")]
        MarketTakingLimitOrderTypeLmt = 1,
        [ProtoEnum(Name = @"MARKET_TAKING_LIMIT_ORDER_TYPE_MKT")]
        MarketTakingLimitOrderTypeMkt = 2,
    }
}
