/*
 * Carries an option maturity identifier and an array of strike contract ids as a protobuf-net
 * message; OptionCalculationRequest uses it as its parameters block.
 */
namespace MarketData2;

[global::ProtoBuf.ProtoContract()]
public class OptionCalculationParameters : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;
  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

  private string _option_maturity_id;
  [global::ProtoBuf.ProtoMember(1, Name = @"option_maturity_id")]
  [global::System.ComponentModel.DefaultValue("")]
  public string OptionMaturityId
  {
    // Reads as an empty string when unset, which matches DefaultValue, while ShouldSerialize still
    // tells an explicitly set empty string apart from null.
    get => _option_maturity_id ?? string.Empty;
    set => _option_maturity_id = value;
  }
  public bool ShouldSerializeOptionMaturityId() => _option_maturity_id != null;
  public void ResetOptionMaturityId() => _option_maturity_id = null;

  private uint[] _strike_contract_ids;
  [global::ProtoBuf.ProtoMember(2, Name = @"strike_contract_ids")]
  public uint[] StrikeContractIds
  {
    get => _strike_contract_ids;
    set => _strike_contract_ids = value;
  }
}
