/*
 * Carries a list of account ids, a required timestamp and an optional execution source code as a
 * protobuf message.
 */
using ProtoBuf;
using System;
using System.ComponentModel;

#nullable disable
namespace Order2
{
  [ProtoContract]
  public class GoFlat : IExtensible
  {
    private IExtension extensionObject;
    private int[] accountIds;
    private DateTime? whenUtcTimestamp;
    private string executionSourceCode;

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    /// <summary>
    /// The setter stores the array reference as passed, and null means no ids. ZigZag keeps
    /// negative ids short: -2 encodes as 3.
    /// </summary>
    [ProtoMember(1, IsRequired = false, Name = "account_ids", DataFormat = DataFormat.ZigZag)]
    public int[] AccountIds
    {
      get => this.accountIds;
      set => this.accountIds = value;
    }

    /// <summary>
    /// WellKnown maps the DateTime to the standard google.protobuf.Timestamp message of seconds and
    /// nanos.
    /// </summary>
    [ProtoMember(2, IsRequired = true, Name = "when_utc_timestamp", DataFormat = DataFormat.WellKnown)]
    public DateTime? WhenUtcTimestamp
    {
      get => this.whenUtcTimestamp;
      set => this.whenUtcTimestamp = value;
    }

    [ProtoMember(3, IsRequired = false, Name = "execution_source_code", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string ExecutionSourceCode
    {
      // An unset code reads as "" but is written only when the field is non-null.
      get => this.executionSourceCode ?? string.Empty;
      set => this.executionSourceCode = value;
    }

    public bool ShouldSerializeExecutionSourceCode() => this.executionSourceCode != null;

    public void ResetExecutionSourceCode() => this.executionSourceCode = (string) null;
  }
}
