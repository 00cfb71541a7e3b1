/*
 * Defines the protobuf-net contracts for a batch Message: a required ServerId plus repeated
 * configuration entries, source states, metric readings, rule entries and notifications.
 * Configuration forms a tree of ConfigurationValue nodes. A node whose SourceValue is set holds
 * nested ConfigurationValue nodes in SourceConfigurationValue.Metrics, a node whose MetricValue is
 * set holds nested nodes in MetricConfigurationValue.Rules, and RuleConfigurationValue nests
 * nothing further. A metric reading carries optional typed wrapper objects whose inner Value
 * follows protobuf-net's Specified/ShouldSerialize/Reset pattern, so an unset value stays off the
 * wire. Every class implements IExtensible, so fields a reader does not recognise are kept and
 * written back out when the object is serialized again.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using Utils.Common;

namespace WatchDog.Common.Notification
{
	/// <summary>
	/// Root contract of a batch. Tag numbers, not property names, identify fields on the wire, so
	/// changing a ProtoMember number stops peers still using the old number from decoding that
	/// field.
	/// </summary>
	[global::System.Serializable]
	[global::ProtoBuf.ProtoContract(Name=@"Message")]
	public class Message : global::ProtoBuf.IExtensible
	{
		private int _ServerId;
		/// <summary>
		/// The collections are readonly and exposed without setters. protobuf-net fills them by
		/// adding to the existing list, so deserializing into an instance that already holds items
		/// appends to those items rather than replacing them.
		/// </summary>
		private readonly global::System.Collections.Generic.List<ConfigurationValue> _Configurations = new global::System.Collections.Generic.List<ConfigurationValue>();

		private readonly global::System.Collections.Generic.List<SourceStateValue> _SourceStates = new global::System.Collections.Generic.List<SourceStateValue>();

		private readonly global::System.Collections.Generic.List<MetricValue> _Metrics = new global::System.Collections.Generic.List<MetricValue>();

		private readonly global::System.Collections.Generic.List<RuleValue> _Rules = new global::System.Collections.Generic.List<RuleValue>();

		private readonly global::System.Collections.Generic.List<NotificationValue> _Messages = new global::System.Collections.Generic.List<NotificationValue>();


		/// <summary>
		/// IsRequired makes protobuf-net write ServerId even when it is 0. TwosComplement encodes
		/// it as a plain varint, so a negative id is sign-extended and takes ten bytes on the wire.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ServerId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int ServerId
    {
      get { return _ServerId; }
      set { _ServerId = value; }
    }
    /// <summary>
    /// Repeated fields at tags 10 to 14 are written only when they hold items. An empty list and an
    /// absent field therefore read back the same way, as an empty list.
    /// </summary>
    [global::ProtoBuf.ProtoMember(10, Name=@"Configurations", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<ConfigurationValue> Configurations
    {
      get { return _Configurations; }
    }

    [global::ProtoBuf.ProtoMember(11, Name=@"SourceStates", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<SourceStateValue> SourceStates
    {
      get { return _SourceStates; }
    }

    [global::ProtoBuf.ProtoMember(12, Name=@"Metrics", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MetricValue> Metrics
    {
      get { return _Metrics; }
    }

    [global::ProtoBuf.ProtoMember(13, Name=@"Rules", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<RuleValue> Rules
    {
      get { return _Rules; }
    }

    [global::ProtoBuf.ProtoMember(14, Name=@"Messages", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<NotificationValue> Messages
    {
      get { return _Messages; }
    }

    /// <summary>
    /// Holds fields the reader did not recognise. Extensible.GetExtensionObject creates it lazily
    /// only when createIfMissing is true, so it stays null for messages that carry no unknown
    /// fields.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

	/// <summary>
	/// Delegates to the ReflectionToString extension imported from Utils.Common. In this file only
	/// Message overrides ToString, so the nested contracts print their type name through the
	/// default object.ToString.
	/// </summary>
	public override string ToString()
	{
		return this.ReflectionToString();
	}

}

/// <summary>
/// One node of the configuration tree. Id, Name and IsRemove are required scalars. The three
/// payloads at tags 100 to 102 are independent optional fields, and the contract itself does not
/// stop more than one of them from being set on the same node.
/// </summary>
[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ConfigurationValue")]
public class ConfigurationValue : global::ProtoBuf.IExtensible
{
  public ConfigurationValue() {}

    private string _Id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string Id
    {
      get { return _Id; }
      set { _Id = value; }
    }
    private string _Name;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }
    private bool _IsRemove;
    /// <summary>
    /// Because IsRequired is true, a false IsRemove is written explicitly instead of being dropped
    /// as a default value.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"IsRemove", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool IsRemove
    {
      get { return _IsRemove; }
      set { _IsRemove = value; }
    }
    private SourceConfigurationValue _SourceValue = null;
    /// <summary>
    /// Null by default and, with DefaultValue(null), not written while null, so a node sent without
    /// this payload reads back with it null. The same holds for MetricValue and RuleValue below.
    /// </summary>
    [global::ProtoBuf.ProtoMember(100, IsRequired = false, Name=@"SourceValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public SourceConfigurationValue SourceValue
    {
      get { return _SourceValue; }
      set { _SourceValue = value; }
    }
    private MetricConfigurationValue _MetricValue = null;
    [global::ProtoBuf.ProtoMember(101, IsRequired = false, Name=@"MetricValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public MetricConfigurationValue MetricValue
    {
      get { return _MetricValue; }
      set { _MetricValue = value; }
    }
    private RuleConfigurationValue _RuleValue = null;
    [global::ProtoBuf.ProtoMember(102, IsRequired = false, Name=@"RuleValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public RuleConfigurationValue RuleValue
    {
      get { return _RuleValue; }
      set { _RuleValue = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
}

/// <summary>
/// Payload of a source node. Its Metrics list holds further ConfigurationValue nodes, so a source,
/// its metrics and their rules can be sent as one nested structure. It has no explicit constructor;
/// the field initializers create both lists.
/// </summary>
[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SourceConfigurationValue")]
public class SourceConfigurationValue : global::ProtoBuf.IExtensible
{

    private readonly global::System.Collections.Generic.List<ConfigurationValue> _Metrics = new global::System.Collections.Generic.List<ConfigurationValue>();
    [global::ProtoBuf.ProtoMember(15, Name=@"Metrics", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<ConfigurationValue> Metrics
    {
      get { return _Metrics; }
    }

    private readonly global::System.Collections.Generic.List<CommandValue> _Commands = new global::System.Collections.Generic.List<CommandValue>();
    [global::ProtoBuf.ProtoMember(16, Name=@"Commands", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<CommandValue> Commands
    {
      get { return _Commands; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
}

/// <summary>
/// Payload of a metric node. SourceId is required and is written even when empty. The Rules list
/// holds the metric's child ConfigurationValue nodes, which reuse the same node type as sources and
/// metrics.
/// </summary>
[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MetricConfigurationValue")]
public class MetricConfigurationValue : global::ProtoBuf.IExtensible
{
  public MetricConfigurationValue() {}

    private string _SourceId;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"SourceId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string SourceId
    {
      get { return _SourceId; }
      set { _SourceId = value; }
    }
    private readonly global::System.Collections.Generic.List<ConfigurationValue> _Rules = new global::System.Collections.Generic.List<ConfigurationValue>();
    [global::ProtoBuf.ProtoMember(15, Name=@"Rules", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<ConfigurationValue> Rules
    {
      get { return _Rules; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
}

/// <summary>
/// Payload of a rule node. It holds only the required SourceId and MetricId strings and no list, so
/// this payload nests nothing further.
/// </summary>
[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RuleConfigurationValue")]
public class RuleConfigurationValue : global::ProtoBuf.IExtensible
{
  public RuleConfigurationValue() {}

    private string _SourceId;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"SourceId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string SourceId
    {
      get { return _SourceId; }
      set { _SourceId = value; }
    }
    private string _MetricId;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name=@"MetricId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string MetricId
    {
      get { return _MetricId; }
      set { _MetricId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
}

/// <summary>
/// A single notification entry. Time is a long sent as a varint, and the contract fixes no unit or
/// epoch for it. WarningLevel reuses RuleValue.RuleWarningLevels, so notifications and rules share
/// one level type on the wire.
/// </summary>
[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"NotificationValue")]
public class NotificationValue : global::ProtoBuf.IExtensible
{
  public NotificationValue() {}

    private long _Time;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Time", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long Time
    {
      get { return _Time; }
      set { _Time = value; }
    }
    private string _Message;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"Message", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string Message
    {
      get { return _Message; }
      set { _Message = value; }
    }
    private RuleValue.RuleWarningLevels _WarningLevel;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"WarningLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public RuleValue.RuleWarningLevels WarningLevel
    {
      get { return _WarningLevel; }
      set { _WarningLevel = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
}

/// <summary>
/// One reading, addressed by the required SourceId and MetricId. The value travels in optional
/// wrapper objects at tags 200 to 204. Each wrapper is a class rather than a bare scalar, so a null
/// wrapper means no value of that kind, which is distinct from a wrapper present with its Value
/// unset or zero.
/// </summary>
[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MetricValue")]
public class MetricValue : global::ProtoBuf.IExtensible
{
  public MetricValue() {}

    private string _SourceId;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"SourceId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string SourceId
    {
      get { return _SourceId; }
      set { _SourceId = value; }
    }
    private string _MetricId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"MetricId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string MetricId
    {
      get { return _MetricId; }
      set { _MetricId = value; }
    }
    private DecimalMetricValue _DecimalValue = null;
    [global::ProtoBuf.ProtoMember(200, IsRequired = false, Name=@"DecimalValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public DecimalMetricValue DecimalValue
    {
      get { return _DecimalValue; }
      set { _DecimalValue = value; }
    }
    private BooleanMetricValue _BooleanValue = null;
    [global::ProtoBuf.ProtoMember(201, IsRequired = false, Name=@"BooleanValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public BooleanMetricValue BooleanValue
    {
      get { return _BooleanValue; }
      set { _BooleanValue = value; }
    }
    private StringMetricValue _StringValue = null;
    [global::ProtoBuf.ProtoMember(202, IsRequired = false, Name=@"StringValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public StringMetricValue StringValue
    {
      get { return _StringValue; }
      set { _StringValue = value; }
    }
    private DateTimeMetricValue _DateValue = null;
    [global::ProtoBuf.ProtoMember(203, IsRequired = false, Name=@"DateValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public DateTimeMetricValue DateValue
    {
      get { return _DateValue; }
      set { _DateValue = value; }
    }
    private TimeSpanMetricValue _TimeSpanValue = null;
    [global::ProtoBuf.ProtoMember(204, IsRequired = false, Name=@"TimeSpanValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public TimeSpanMetricValue TimeSpanValue
    {
      get { return _TimeSpanValue; }
      set { _TimeSpanValue = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
}

  /// <summary>
  /// Stores the number as double? so that not set is distinct from 0.0. The Value getter hides that
  /// distinction by returning 0 when unset, so use ValueSpecified to tell the two apart. Assigning
  /// Value always makes it specified.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"DecimalMetricValue")]
  public class DecimalMetricValue : global::ProtoBuf.IExtensible
  {
    public DecimalMetricValue() {}

      private double? _Value;
      [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Value", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public double Value
    {
      get { return _Value ?? default(double); }
      set { _Value = value; }
    }
    [global::System.Xml.Serialization.XmlIgnore]
    [global::System.ComponentModel.Browsable(false)]
    public bool ValueSpecified
    {
      get { return _Value != null; }
      // The state changes only when the request differs from the current state. Setting true on an
      // unset value stores the getter's fallback, so the field becomes specified as 0. Setting
      // false on a set value clears it to null. Setting true when already set, or false when
      // already unset, leaves it untouched.
      set { if (value == (_Value == null)) _Value = value ? this.Value : (double?)null; }
    }
    /// <summary>
    /// protobuf-net finds these private methods through its ShouldSerialize and Reset naming
    /// convention. Value is therefore written only while specified, and a reset returns it to
    /// unset.
    /// </summary>
    private bool ShouldSerializeValue() { return ValueSpecified; }
    private void ResetValue() { ValueSpecified = false; }

      private global::ProtoBuf.IExtension extensionObject;
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Same pattern as DecimalMetricValue but backed by bool?. An unset value reads as false, so only
  /// ValueSpecified tells an explicit false apart from no value.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"BooleanMetricValue")]
  public class BooleanMetricValue : global::ProtoBuf.IExtensible
  {
    public BooleanMetricValue() {}

      private bool? _Value;
      [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Value", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool Value
    {
      get { return _Value ?? default(bool); }
      set { _Value = value; }
    }
    [global::System.Xml.Serialization.XmlIgnore]
    [global::System.ComponentModel.Browsable(false)]
    public bool ValueSpecified
    {
      get { return _Value != null; }
      // Setting true on an unset value stores false, the getter's fallback, and marks it
      // specified.
      set { if (value == (_Value == null)) _Value = value ? this.Value : (bool?)null; }
    }
    private bool ShouldSerializeValue() { return ValueSpecified; }
    private void ResetValue() { ValueSpecified = false; }

      private global::ProtoBuf.IExtension extensionObject;
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Same pattern with a reference type, where null means unset. The getter returns an empty string
  /// in that case, so setting ValueSpecified to true on an unset value stores that empty string.
  /// Assigning null through Value makes it unset again.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"StringMetricValue")]
  public class StringMetricValue : global::ProtoBuf.IExtensible
  {
    public StringMetricValue() {}

      private string _Value;
      [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Value", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public string Value
      {
        get { return _Value ?? ""; }
        set { _Value = value; }
      }
      [global::System.Xml.Serialization.XmlIgnore]
      [global::System.ComponentModel.Browsable(false)]
      public bool ValueSpecified
      {
        get { return _Value != null; }
        set { if (value == (_Value == null)) _Value = value ? this.Value : null; }
      }
      private bool ShouldSerializeValue() { return ValueSpecified; }
      private void ResetValue() { ValueSpecified = false; }

      private global::ProtoBuf.IExtension extensionObject;
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Carries the date as a long backed by long?; the contract fixes no unit or epoch for it. An
  /// unset value reads as 0 and is not written.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"DateTimeMetricValue")]
  public class DateTimeMetricValue : global::ProtoBuf.IExtensible
  {
    public DateTimeMetricValue() {}

      private long? _Value;
      [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Value", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long Value
    {
      get { return _Value ?? default(long); }
      set { _Value = value; }
    }
    [global::System.Xml.Serialization.XmlIgnore]
    [global::System.ComponentModel.Browsable(false)]
    public bool ValueSpecified
    {
      get { return _Value != null; }
      set { if (value == (_Value == null)) _Value = value ? this.Value : (long?)null; }
    }
    private bool ShouldSerializeValue() { return ValueSpecified; }
    private void ResetValue() { ValueSpecified = false; }

      private global::ProtoBuf.IExtension extensionObject;
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Same long-backed pattern as DateTimeMetricValue, and the contract fixes no tick unit. An unset
  /// value reads as 0, so only ValueSpecified tells an explicit zero duration apart from no value.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"TimeSpanMetricValue")]
  public class TimeSpanMetricValue : global::ProtoBuf.IExtensible
  {
    public TimeSpanMetricValue() {}

      private long? _Value;
      [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Value", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long Value
    {
      get { return _Value ?? default(long); }
      set { _Value = value; }
    }
    [global::System.Xml.Serialization.XmlIgnore]
    [global::System.ComponentModel.Browsable(false)]
    public bool ValueSpecified
    {
      get { return _Value != null; }
      set { if (value == (_Value == null)) _Value = value ? this.Value : (long?)null; }
    }
    private bool ShouldSerializeValue() { return ValueSpecified; }
    private void ResetValue() { ValueSpecified = false; }

      private global::ProtoBuf.IExtension extensionObject;
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
}
