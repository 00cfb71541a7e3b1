/*
 * Defines a protobuf-net message whose only field, number 1, is a repeated list of
 * OrderEntitlement messages; the list starts empty and is filled in place.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Order2;

[ProtoContract]
public class OrderEntitlementReport : IExtensible
{
  private IExtension extensionObject;
  private readonly List<OrderEntitlement> orderEntitlements = new List<OrderEntitlement>();

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
    Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  [ProtoMember(1, Name = "order_entitlements")]
  public List<OrderEntitlement> OrderEntitlements => this.orderEntitlements;
}
