/*
 * Carries the parameters for a market-making order as a protobuf-net message. Fields 1–4 keep a
 * nullable backing value, so a field can be absent rather than zero. Each of these fields has a
 * ShouldSerialize/Reset method pair that protobuf-net uses to write the field only when it is set.
 * Fields 5–7 hold quantities as Cqg.Decimal values instead of uint.
 */
using ProtoBuf;
using System;

namespace Strategy2;

[ProtoContract]
public class MarketMakingParameters : IExtensible
{
    IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
        Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);

    [ProtoMember(1, Name = @"allocation_percent")]
    public double AllocationPercent
    {
        // An unset value reads as 0.0, so the getter cannot tell "absent" from an explicit zero;
        // use ShouldSerializeAllocationPercent to check whether it is present.
        get => _allocationPercent.GetValueOrDefault();
        set => this._allocationPercent = value;
    }

    /// <summary>
    /// protobuf-net finds this method by its name pattern and writes field 1 only when it returns
    /// true. Assigning 0 still makes the field present.
    /// </summary>
    public bool ShouldSerializeAllocationPercent() => this._allocationPercent != null;

    /// <summary>
    /// Sets the field back to absent, so the next serialization leaves field 1 out.
    /// </summary>
    public void ResetAllocationPercent() => this._allocationPercent = null;

    [ProtoMember(2, Name = @"uint32_visible_qty")]
    [Obsolete]
    public uint Uint32VisibleQty
    {
        // Works like AllocationPercent: an unset value reads as 0, and presence is tracked by the
        // nullable backing field.
        get => _uint32VisibleQty.GetValueOrDefault();
        set => this._uint32VisibleQty = value;
    }

    public bool ShouldSerializeUint32VisibleQty() => this._uint32VisibleQty != null;

    public void ResetUint32VisibleQty() => this._uint32VisibleQty = null;

    [ProtoMember(3, Name = @"uint32_min_visible_qty")]
    [Obsolete]
    public uint Uint32MinVisibleQty
    {
        get => _uint32MinVisibleQty.GetValueOrDefault();
        set => this._uint32MinVisibleQty = value;
    }

    public bool ShouldSerializeUint32MinVisibleQty() => this._uint32MinVisibleQty != null;

    public void ResetUint32MinVisibleQty() => this._uint32MinVisibleQty = null;

    [ProtoMember(4, Name = @"uint32_native_visible_qty")]
    [Obsolete]
    public uint Uint32NativeVisibleQty
    {
        get => _uint32NativeVisibleQty.GetValueOrDefault();
        set => this._uint32NativeVisibleQty = value;
    }
    public bool ShouldSerializeUint32NativeVisibleQty() => this._uint32NativeVisibleQty != null;
    public void ResetUint32NativeVisibleQty() => this._uint32NativeVisibleQty = null;

    [ProtoMember(5, Name = @"visible_qty")]
    public Cqg.Decimal VisibleQty { get; set; }

    [ProtoMember(6, Name = @"min_visible_qty")]
    public Cqg.Decimal MinVisibleQty { get; set; }

    [ProtoMember(7, Name = @"native_visible_qty")]
    public Cqg.Decimal NativeVisibleQty { get; set; }

    /// <summary>
    /// protobuf-net stores fields it does not recognise here, so they are kept when the message is
    /// written out again.
    /// </summary>
    private IExtension _extensionObject;
    /// <summary>
    /// Null means the field is absent from the message. These nullable fields are what the
    /// ShouldSerialize methods test.
    /// </summary>
    private double? _allocationPercent;
    private uint? _uint32VisibleQty;
    private uint? _uint32MinVisibleQty;
    private uint? _uint32NativeVisibleQty;
}
