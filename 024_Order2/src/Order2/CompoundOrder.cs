/*
 * Carries a protobuf message that groups several order entries under one client compound id, with
 * a type code and optional tick offsets. The type and the id are required and always written. The
 * three offsets use nullable fields, so protobuf-net writes them only when set, and their getters
 * return 0 while they are unset.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Order2
{
	[ProtoContract]
	public class CompoundOrder : IExtensible
	{
		[ProtoContract]
		public enum Type
		{
			/// <summary>
			/// Explicit numbering starts at 1, giving OPO 1, OCO 2 and independent 3, so no member
			/// has the value 0.
			/// </summary>
			[ProtoEnum(Name = "TYPE_OPO")]
			TypeOpo = 1,
			[ProtoEnum(Name = "TYPE_OCO")]
			TypeOco,
			[ProtoEnum(Name = "TYPE_INDEPENDENT")]
			TypeIndependent
		}

		private IExtension extensionObject;

		/// <summary>
		/// The field is a raw uint, not the Type enum, and it is not nullable. A new instance holds
		/// 0, which matches no Type member, and that 0 is written because the tag is required.
		/// </summary>
		private uint _type;

		private string _cl_compound_id;

		/// <summary>
		/// The list is read-only and never null, and since there is no setter it is filled with
		/// Add.
		/// </summary>
		private readonly List<CompoundOrderEntry> _compound_order_entries = new List<CompoundOrderEntry>();

		private int? _profit_tick_offset;

		private int? _loss_tick_offset;

		private int? _stop_limit_tick_offset;

		IExtension IExtensible.GetExtensionObject(bool includePending)
		{
			return Extensible.GetExtensionObject(ref extensionObject, includePending);
		}

		[ProtoMember(1, IsRequired = true, DataFormat = DataFormat.Default)]
		public uint type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		[ProtoMember(2, IsRequired = true, Name = "cl_compound_id", DataFormat = DataFormat.Default)]
		public string ClCompoundId
		{
			get
			{
				return _cl_compound_id;
			}
			set
			{
				_cl_compound_id = value;
			}
		}

		[ProtoMember(3, IsRequired = false, Name = "compound_order_entries", DataFormat = DataFormat.Default)]
		public List<CompoundOrderEntry> CompoundOrderEntries
		{
			get
			{
				return _compound_order_entries;
			}
		}

		/// <summary>
		/// TwosComplement writes a plain varint, so a negative offset such as -1 takes ten bytes
		/// rather than the one byte a zigzag format would use.
		/// </summary>
		[ProtoMember(4, IsRequired = false, Name = "profit_tick_offset", DataFormat = DataFormat.TwosComplement)]
		public int ProfitTickOffset
		{
			get
			{
				return _profit_tick_offset.GetValueOrDefault();
			}
			set
			{
				_profit_tick_offset = value;
			}
		}

		public bool ShouldSerializeProfitTickOffset()
		{
			return _profit_tick_offset.HasValue;
		}

		public void ResetProfitTickOffset()
		{
			_profit_tick_offset = null;
		}

		[ProtoMember(5, IsRequired = false, Name = "loss_tick_offset", DataFormat = DataFormat.TwosComplement)]
		public int LossTickOffset
		{
			get
			{
				return _loss_tick_offset.GetValueOrDefault();
			}
			set
			{
				_loss_tick_offset = value;
			}
		}

		public bool ShouldSerializeLossTickOffset()
		{
			return _loss_tick_offset.HasValue;
		}

		public void ResetLossTickOffset()
		{
			_loss_tick_offset = null;
		}

		[ProtoMember(6, IsRequired = false, Name = "stop_limit_tick_offset", DataFormat = DataFormat.TwosComplement)]
		public int StopLimitTickOffset
		{
			get
			{
				return _stop_limit_tick_offset.GetValueOrDefault();
			}
			set
			{
				_stop_limit_tick_offset = value;
			}
		}

		public bool ShouldSerializeStopLimitTickOffset()
		{
			return _stop_limit_tick_offset.HasValue;
		}

		public void ResetStopLimitTickOffset()
		{
			_stop_limit_tick_offset = null;
		}
	}
}
