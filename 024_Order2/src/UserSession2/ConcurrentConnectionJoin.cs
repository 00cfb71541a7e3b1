/*
 * Defines a protobuf-net message with one required flag, IsSameAppType, which is written even when
 * false because IsRequired is set; unknown wire fields are kept in the extension object.
 */
namespace UserSession2;

using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class ConcurrentConnectionJoin : IExtensible
{
  private IExtension extensionObject;
  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  private bool _is_same_app_type;
  [global::ProtoBuf.ProtoMember(1, Name = @"is_same_app_type", IsRequired = true)]
  public bool IsSameAppType
  {
    get => this._is_same_app_type;
    set => this._is_same_app_type = value;
  }
}
