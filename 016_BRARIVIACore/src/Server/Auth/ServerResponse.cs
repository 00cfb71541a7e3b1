/*
 * Defines the protobuf-net contract for one server entry: identity, type, name, endpoint,
 * priority, supported instrument and market data types, and an optional compression flag. Tag
 * numbers, not declaration order, define the wire layout. The optional flag tracks "unset"
 * separately from false through a nullable field with the Specified, ShouldSerialize and Reset
 * members. IExtensible stores fields this contract does not know.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

#pragma warning disable 1591

namespace BRARIVIA.Core.Server.Auth;

[Serializable]
[ProtoContract(Name = @"ServerResponse")]
public class ServerResponse : IExtensible
{
	private long _Id;

	[ProtoMember(1, IsRequired = true, Name = @"Id", DataFormat = DataFormat.TwosComplement)]
	public long Id
	{
		get => _Id;
		set => _Id = value;
	}

	private ServerTypes _Type;

	[ProtoMember(2, IsRequired = true, Name = @"Type", DataFormat = DataFormat.TwosComplement)]
	public ServerTypes Type
	{
		get => _Type;
		set => _Type = value;
	}

	private string _Name;

	[ProtoMember(3, IsRequired = true, Name = @"Name", DataFormat = DataFormat.Default)]
	public string Name
	{
		get => _Name;
		set => _Name = value;
	}

	private string _EndPoint;

	[ProtoMember(4, IsRequired = true, Name = @"EndPoint", DataFormat = DataFormat.Default)]
	public string EndPoint
	{
		get => _EndPoint;
		set => _EndPoint = value;
	}

	/// <summary>
	/// Repeated fields are exposed only as getters over readonly lists, so deserialization and
	/// callers append to the existing list rather than replace it.
	/// </summary>
	private readonly List<InstrumentResponse.InstrumentTypes> _InstrumentTypes = new();

	[ProtoMember(6, Name = @"InstrumentTypes", DataFormat = DataFormat.TwosComplement)]
	public List<InstrumentResponse.InstrumentTypes> InstrumentTypes => _InstrumentTypes;

	private int _Priority;

	/// <summary>
	/// Priority is tag 5 even though it is declared after tag 6, and the tags must stay stable for
	/// compatibility.
	/// </summary>
	[ProtoMember(5, IsRequired = true, Name = @"Priority", DataFormat = DataFormat.TwosComplement)]
	public int Priority
	{
		get => _Priority;
		set => _Priority = value;
	}

	private readonly List<SupportedMarketDataTypeValue> _SupportedInstrumentTypes = new();

	[ProtoMember(7, Name = @"SupportedInstrumentTypes", DataFormat = DataFormat.Default)]
	public List<SupportedMarketDataTypeValue> SupportedInstrumentTypes => _SupportedInstrumentTypes;

	/// <summary>
	/// The field is nullable so that "not sent" is distinct from an explicit false.
	/// </summary>
	private bool? _IsCompressionSupported;

	[ProtoMember(8, IsRequired = false, Name = @"IsCompressionSupported", DataFormat = DataFormat.Default)]
	public bool IsCompressionSupported
	{
		// Reads as false when the value was never set.
		get => _IsCompressionSupported ?? default;
		set => _IsCompressionSupported = value;
	}

	[XmlIgnore]
	[Browsable(false)]
	public bool IsCompressionSupportedSpecified
	{
		get => _IsCompressionSupported != null;
		set
		{
			// The setter acts only when the requested state differs from the current one. Setting
			// it true on an unset field stores the current getter value, false, making it
			// explicit. Setting it false clears the field back to null.
			if (value != (_IsCompressionSupported == null)) return;
			_IsCompressionSupported = value ? IsCompressionSupported : null;
		}
	}

	/// <summary>
	/// protobuf-net finds these two members by their ShouldSerialize and Reset name pattern, so the
	/// flag is written only when it is specified.
	/// </summary>
	private bool ShouldSerializeIsCompressionSupported() => IsCompressionSupportedSpecified;
	private void ResetIsCompressionSupported() => IsCompressionSupportedSpecified = false;

	private IExtension extensionObject;
	/// <summary>
	/// Holds unknown fields read from the wire, so they survive when the message is serialized
	/// again.
	/// </summary>
	IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

	/// <summary>
	/// The enum values are part of the wire contract and must not be renumbered.
	/// </summary>
	[ProtoContract(Name = @"ServerTypes")]
	public enum ServerTypes
	{
		[ProtoEnum(Name = @"Auth", Value = 0)]
		Auth = 0,
		[ProtoEnum(Name = @"MarketData", Value = 1)]
		MarketData = 1,
		[ProtoEnum(Name = @"RM", Value = 2)]
		RM = 2,
	}
}
