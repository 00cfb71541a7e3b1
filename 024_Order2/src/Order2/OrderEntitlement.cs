/*
 * Defines a Protocol Buffers message, serialized with protobuf-net, describing one order
 * entitlement. It carries four required numeric and flag fields, an optional
 * algo-strategy-required flag, and a repeated list of strategy names.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Order2;

[ProtoContract]
public class OrderEntitlement : IExtensible
{
  private IExtension extensionObject;
  private uint orderType;
  private bool isSynthetic;
  private uint duration;
  private uint execInstruction;
  /// <summary>
  /// Null means field 5 was never set or was reset. The getter then reports false, but
  /// ShouldSerializeAlgoStrategyRequired keeps the field off the wire, so an explicit false and an
  /// absent value stay distinct.
  /// </summary>
  private bool? algoStrategyRequired;
  private readonly List<string> algoStrategies = new List<string>();

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  [ProtoMember(1, Name = "order_type", IsRequired = true)]
  public uint OrderType
  {
    get => this.orderType;
    set => this.orderType = value;
  }

  [ProtoMember(2, Name = "is_synthetic", IsRequired = true)]
  public bool IsSynthetic
  {
    get => this.isSynthetic;
    set => this.isSynthetic = value;
  }

  [ProtoMember(3, Name = "duration", IsRequired = true)]
  public uint Duration
  {
    get => this.duration;
    set => this.duration = value;
  }

  [ProtoMember(4, Name = "exec_instruction", IsRequired = true)]
  public uint ExecInstruction
  {
    get => this.execInstruction;
    set => this.execInstruction = value;
  }

  [ProtoMember(5, Name = "algo_strategy_required")]
  public bool AlgoStrategyRequired
  {
    get => this.algoStrategyRequired ?? false;
    set => this.algoStrategyRequired = new bool?(value);
  }

  public bool ShouldSerializeAlgoStrategyRequired() => this.algoStrategyRequired.HasValue;

  public void ResetAlgoStrategyRequired() => this.algoStrategyRequired = new bool?();

  /// <summary>
  /// Get-only: the list is created once with the object, so callers and deserialization fill it in
  /// place rather than replacing it.
  /// </summary>
  [ProtoMember(6, Name = "algo_strategies")]
  public List<string> AlgoStrategies => this.algoStrategies;
}
