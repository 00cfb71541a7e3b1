/*
 * Describes how constant-volume bars are built, as a protobuf-net message holding a volume level
 * and two flags. Scalars sit in nullable backing fields so that unset differs from false or zero.
 * ShouldSerialize decides whether each one is written, and Reset clears it back to unset.
 */
namespace Historical2
{
  [global::ProtoBuf.ProtoContract()]
  public class ConstantVolumeBarParameters :
    global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Obsolete uint level at tag 1, while VolumeLevel at tag 4 carries the level as a Cqg.Decimal.
    /// Both tags stay mapped, so either one is read if present.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name = @"obsolete_volume_level", IsRequired = false)]
    [global::System.Obsolete]
    public uint ObsoleteVolumeLevel
    {
      get => __pbn__ObsoleteVolumeLevel.GetValueOrDefault();
      set => __pbn__ObsoleteVolumeLevel = value;
    }
    public bool ShouldSerializeObsoleteVolumeLevel() => __pbn__ObsoleteVolumeLevel.HasValue;
    public void ResetObsoleteVolumeLevel() => __pbn__ObsoleteVolumeLevel = null;
    private uint? __pbn__ObsoleteVolumeLevel;

    [global::ProtoBuf.ProtoMember(4, Name = @"volume_level", IsRequired = false)]
    public global::Cqg.Decimal VolumeLevel { get; set; } = default!;

    /// <summary>
    /// Reads false when unset. ShouldSerializeUseTickVolume is true only after an explicit
    /// assignment, so setting false still writes tag 2, and UseFlatTicks works the same way.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, Name = @"use_tick_volume")]
    public bool UseTickVolume
    {
      get => __pbn__UseTickVolume.GetValueOrDefault();
      set => __pbn__UseTickVolume = value;
    }
    public bool ShouldSerializeUseTickVolume() => __pbn__UseTickVolume.HasValue;
    public void ResetUseTickVolume() => __pbn__UseTickVolume = null;
    private bool? __pbn__UseTickVolume;

    [global::ProtoBuf.ProtoMember(3, Name = @"use_flat_ticks")]
    public bool UseFlatTicks
    {
      get => __pbn__UseFlatTicks.GetValueOrDefault();
      set => __pbn__UseFlatTicks = value;
    }
    public bool ShouldSerializeUseFlatTicks() => __pbn__UseFlatTicks.HasValue;
    public void ResetUseFlatTicks() => __pbn__UseFlatTicks = null;
    private bool? __pbn__UseFlatTicks;

    private global::ProtoBuf.IExtension? __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
  }
}
