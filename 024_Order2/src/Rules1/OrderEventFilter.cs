/*
 * Holds one filter of an order event rule as a numeric type and a string value. Each getter turns
 * a null backing field into a default (0 or an empty string). The ShouldSerialize and Reset
 * methods track whether a value was actually set, so protobuf-net can leave out unset fields.
 */
using ProtoBuf;
using System.ComponentModel;

namespace Rules1;

[ProtoContract]
public class OrderEventFilter : IExtensible
{
    private IExtension extensionObject;

    private uint? filterType;

    private string filterValue;

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
        return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    [ProtoMember(1, Name = "filter_type", DataFormat = DataFormat.Default)]
    public uint FilterType
    {
        get
        {
            return this.filterType ?? 0;
        }
        set
        {
            this.filterType = value;
        }
    }

    /// <summary>
    /// Setting FilterType to 0 makes this true, so the zero is written. After ResetFilterType it is
    /// false, while the getter still returns 0.
    /// </summary>
    public bool ShouldSerializeFilterType()
    {
        return this.filterType.HasValue;
    }

    public void ResetFilterType()
    {
        this.filterType = null;
    }

    [ProtoMember(2, Name = "value", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string Value
    {
        get
        {
            return this.filterValue ?? string.Empty;
        }
        set
        {
            this.filterValue = value;
        }
    }

    public bool ShouldSerializeValue()
    {
        return this.filterValue != null;
    }

    public void ResetValue()
    {
        this.filterValue = null;
    }
}
