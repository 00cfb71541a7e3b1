/*
 * Defines a protobuf-net message with one optional Comment string; the getter maps unset to an
 * empty string, and ShouldSerializeComment reports whether a value was assigned, so protobuf-net
 * writes the field only then.
 */
namespace UserSession2;

using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class AbortRoutine : IExtensible
{
  private IExtension extensionObject;

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  private string _comment;
  [global::ProtoBuf.ProtoMember(1, Name = @"comment")]
  [global::System.ComponentModel.DefaultValue("")]
  public string Comment
  {
    get => this._comment ?? string.Empty;
    set => this._comment = value;
  }
  public bool ShouldSerializeComment() => this._comment != null;
  public void ResetComment() => this._comment = null;
}
