/*
 * Defines a protobuf-net request message that names a contract and an account, both sent as
 * required fields.
 */
using ProtoBuf;

namespace Order2;

[ProtoContract]
public class OrderEntitlementRequest : IExtensible
{
  private IExtension extensionObject;
  private uint contractId;
  private int accountId;

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  [ProtoMember(1, Name = "contract_id", IsRequired = true)]
  public uint ContractId
  {
    get => this.contractId;
    set => this.contractId = value;
  }

  /// <summary>
  /// ZigZag keeps negative account ids short as varints. Changing DataFormat changes the bytes on
  /// the wire, so sender and receiver must agree.
  /// </summary>
  [ProtoMember(2, Name = "account_id", DataFormat = DataFormat.ZigZag, IsRequired = true)]
  public int AccountId
  {
    get => this.accountId;
    set => this.accountId = value;
  }
}
