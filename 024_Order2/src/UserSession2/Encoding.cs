/*
 * Defines a protobuf-net message that names an encoding type with a priority rank and a list of
 * EncodingParameter entries. Both scalars are required and have no nullable backing, so they are
 * always written, 0 included.
 */
namespace UserSession2;

using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class Encoding : IExtensible
{
  private IExtension extensionObject;
  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  private string _encoding_type;
  /// <summary>
  /// The getter returns null until assigned, since there is no empty-string fallback.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1, Name = @"encoding_type", IsRequired = true)]
  public string EncodingType
  {
    get => this._encoding_type;
    set => this._encoding_type = value;
  }

  private uint _priority_rank;
  [global::ProtoBuf.ProtoMember(2, Name = @"priority_rank", IsRequired = true)]
  public uint PriorityRank
  {
    get => this._priority_rank;
    set => this._priority_rank = value;
  }
  /// <summary>
  /// Readonly and never null; decoding appends parameters to it.
  /// </summary>
  private readonly List<EncodingParameter> _encoding_parameters = new List<EncodingParameter>();

  [global::ProtoBuf.ProtoMember(3, Name = @"encoding_parameters")]
  public List<EncodingParameter> EncodingParameters => this._encoding_parameters;
}
