/*
 * Identifies an external account through four optional strings: number, type, origin and give-up
 * member id. Every one follows the same pattern. A null field means absent, and the getter turns
 * it into an empty string. A ShouldSerialize method lets the serializer write the field only when
 * it is not null.
 */
using ProtoBuf;
using System.ComponentModel;

#nullable disable
namespace Order2
{
  [ProtoContract]
  public class ExternalAccount : IExtensible
  {
    private IExtension extensionObject;
    private string externalAccountNumber;
    private string accountType;
    private string accountOrigin;
    private string giveUpMemberId;

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    [ProtoMember(1, IsRequired = false, Name = "external_account_number", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string ExternalAccountNumber
    {
      get => this.externalAccountNumber ?? string.Empty;
      set => this.externalAccountNumber = value;
    }

    /// <summary>
    /// Setting "" and leaving the field null both read back as "", yet only the first is written,
    /// so a caller that must send an empty value has to set it explicitly.
    /// </summary>
    public bool ShouldSerializeExternalAccountNumber() => this.externalAccountNumber != null;

    /// <summary>
    /// Reset returns the field to null, so it is omitted on the next write and reads as "" again.
    /// </summary>
    public void ResetExternalAccountNumber() => this.externalAccountNumber = (string) null;

    [ProtoMember(2, IsRequired = false, Name = "account_type", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string AccountType
    {
      // Account type, origin and give-up member id below repeat this null-means-absent rule with
      // their own ShouldSerialize and Reset pairs.
      get => this.accountType ?? string.Empty;
      set => this.accountType = value;
    }

    public bool ShouldSerializeAccountType() => this.accountType != null;

    public void ResetAccountType() => this.accountType = (string) null;

    [ProtoMember(3, IsRequired = false, Name = "account_origin", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string AccountOrigin
    {
      get => this.accountOrigin ?? string.Empty;
      set => this.accountOrigin = value;
    }

    public bool ShouldSerializeAccountOrigin() => this.accountOrigin != null;

    public void ResetAccountOrigin() => this.accountOrigin = (string) null;

    [ProtoMember(4, IsRequired = false, Name = "give_up_member_id", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string GiveUpMemberId
    {
      get => this.giveUpMemberId ?? string.Empty;
      set => this.giveUpMemberId = value;
    }

    public bool ShouldSerializeGiveUpMemberId() => this.giveUpMemberId != null;

    public void ResetGiveUpMemberId() => this.giveUpMemberId = (string) null;
  }
}
