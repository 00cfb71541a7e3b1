/*
 * Reads and writes one candle record in a binary buffer, in the SBE style. The record is a fixed
 * 44-byte root block with times, prices, deltas and open interest, followed by a repeating group
 * of 24-byte per-price entries. The class stores no field values; it reads and writes
 * little-endian values at fixed offsets in the DirectBuffer it is wrapped around. Limit marks the
 * end of what has been read or written. Wrapping moves it past the root block, opening the group
 * moves it past the 6-byte group header, and each Next moves it past one entry, so the root must
 * be wrapped first and the entries visited in order.
 */
using BRARIVIA.Core.Sbe;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRARIVIA.Core.Storage.Messages
{
		/// <summary>
		/// Works as a flyweight: one instance can be rewrapped over other buffers or offsets, and
		/// every property reads the current buffer directly.
		/// </summary>
		public sealed class VolumeCandleMessage_old : ISbeMessage
		{
			public const ushort Block_Length = (ushort)44;
			public const ushort Template_Id = (ushort)125;
			public const ushort Schema_Id = (ushort)1;
			public const ushort Schema_Version = (ushort)1;
			public const string Semantic_Type = "";

			/// <summary>
			/// Always refers to this instance; it is handed to the group so that both share and
			/// advance one Limit.
			/// </summary>
			private readonly VolumeCandleMessage_old parentMessage;
			private DirectBuffer buffer;
			private int offset;
			private int limit;
			/// <summary>
			/// On decode these come from the caller, on encode from the constants; the group header
			/// is looked for at offset + actingBlockLength, so a root block longer than 44 bytes is
			/// skipped as a whole.
			/// </summary>
			private int actingBlockLength;
			private int actingVersion;

			public VolumeCandleMessage_old()
			{
				this.parentMessage = this;
			}

			public VolumeCandleMessage_old(int headerSize) : this()
			{
				// The buffer holds the header, the root block and the price group's header, so an
				// empty group can be encoded; entries need a buffer sized by their count.
				this.WrapForEncode(new DirectBuffer(headerSize + Block_Length + PriceInfosGroup.SbeHeaderSize), headerSize);
			}

			public ushort BlockLength
			{
				get { return (ushort)44; }
			}

			public ushort TemplateId
			{
				get { return (ushort)125; }
			}

			public ushort SchemaId
			{
				get { return (ushort)1; }
			}

			public ushort SchemaVersion
			{
				get { return (ushort)1; }
			}

			public string SemanticType
			{
				get { return ""; }
			}

			public DirectBuffer DirectBuffer
			{
				get { return buffer; }
			}

			public int Offset
			{
				get { return offset; }
			}

			public void WrapForEncode(DirectBuffer buffer, int offset)
			{
				this.buffer = buffer;
				this.offset = offset;
				actingBlockLength = (int)BlockLength;
				actingVersion = (int)SchemaVersion;
				// Limit starts just past the root block, where the group header goes. For example,
				// offset 8 gives Limit 52.
				Limit = offset + actingBlockLength;
			}

			public void WrapForDecode(DirectBuffer buffer, int offset,
				int actingBlockLength, int actingVersion)
			{
				this.buffer = buffer;
				this.offset = offset;
				this.actingBlockLength = actingBlockLength;
				this.actingVersion = actingVersion;
				// Uses the acting length rather than 44, so Limit lands on the group header
				// whatever root size the writer used.
				Limit = offset + actingBlockLength;
			}

			public int Size
			{
				get
				{
					// Grows as the group is opened and stepped. For example, the root, the header
					// and two entries give 44 + 6 + 2 * 24 = 98.
					return limit - offset;
				}
			}

			public int Limit
			{
				get
				{
					return limit;
				}

				set
				{
					buffer.CheckLimit(value);
					limit = value;
				}
			}

			/// <summary>
			/// For signed fields the type's minimum is reserved as the null marker, so valid values
			/// start one above it.
			/// </summary>
			public const long OpenTimeNullValue = -9223372036854775808L;
			public const long OpenTimeMinValue = -9223372036854775807L;
			public const long OpenTimeMaxValue = 9223372036854775807L;

			public long OpenTime
			{
				get
				{
					return buffer.Int64GetLittleEndian(offset + 0);
				}
				set
				{
					buffer.Int64PutLittleEndian(offset + 0, value);
				}
			}

			public const long CloseTimeNullValue = -9223372036854775808L;
			public const long CloseTimeMinValue = -9223372036854775807L;
			public const long CloseTimeMaxValue = 9223372036854775807L;

			public long CloseTime
			{
				get
				{
					return buffer.Int64GetLittleEndian(offset + 8);
				}
				set
				{
					buffer.Int64PutLittleEndian(offset + 8, value);
				}
			}

			/// <summary>
			/// For unsigned fields the type's maximum is reserved as the null marker, so valid
			/// values stop one below it.
			/// </summary>
			public const uint OpenPriceNullValue = 4294967295;
			public const uint OpenPriceMinValue = 0;
			public const uint OpenPriceMaxValue = 4294967294;

			public uint OpenPrice
			{
				get
				{
					return buffer.Uint32GetLittleEndian(offset + 16);
				}
				set
				{
					buffer.Uint32PutLittleEndian(offset + 16, value);
				}
			}

			public const uint ClosePriceNullValue = 4294967295;
			public const uint ClosePriceMinValue = 0;
			public const uint ClosePriceMaxValue = 4294967294;

			public uint ClosePrice
			{
				get
				{
					return buffer.Uint32GetLittleEndian(offset + 20);
				}
				set
				{
					buffer.Uint32PutLittleEndian(offset + 20, value);
				}
			}

			public const int MinDeltaNullValue = -2147483648;
			public const int MinDeltaMinValue = -2147483647;
			public const int MinDeltaMaxValue = 2147483647;

			public int MinDelta
			{
				get
				{
					return buffer.Int32GetLittleEndian(offset + 24);
				}
				set
				{
					buffer.Int32PutLittleEndian(offset + 24, value);
				}
			}

			public const int MaxDeltaNullValue = -2147483648;
			public const int MaxDeltaMinValue = -2147483647;
			public const int MaxDeltaMaxValue = 2147483647;

			public int MaxDelta
			{
				get
				{
					return buffer.Int32GetLittleEndian(offset + 28);
				}
				set
				{
					buffer.Int32PutLittleEndian(offset + 28, value);
				}
			}

			public const uint OpenInterestNullValue = 4294967295;
			public const uint OpenInterestMinValue = 0;
			public const uint OpenInterestMaxValue = 4294967294;

			public uint OpenInterest
			{
				get
				{
					return buffer.Uint32GetLittleEndian(offset + 32);
				}
				set
				{
					buffer.Uint32PutLittleEndian(offset + 32, value);
				}
			}

			public const uint MinOpenInterestNullValue = 4294967295;
			public const uint MinOpenInterestMinValue = 0;
			public const uint MinOpenInterestMaxValue = 4294967294;

			public uint MinOpenInterest
			{
				get
				{
					return buffer.Uint32GetLittleEndian(offset + 36);
				}
				set
				{
					buffer.Uint32PutLittleEndian(offset + 36, value);
				}
			}

			public const uint MaxOpenInterestNullValue = 4294967295;
			public const uint MaxOpenInterestMinValue = 0;
			public const uint MaxOpenInterestMaxValue = 4294967294;

			public uint MaxOpenInterest
			{
				get
				{
					return buffer.Uint32GetLittleEndian(offset + 40);
				}
				set
				{
					buffer.Uint32PutLittleEndian(offset + 40, value);
				}
			}

			public const long PriceInfosId = 10;
			private readonly PriceInfosGroup priceInfos = new PriceInfosGroup();

			/// <summary>
			/// Each get rewraps the group, reading a header at the current Limit and moving Limit
			/// on by 6. Read it once, right after wrapping the root; a second read, or a read after
			/// stepping entries, lands on the wrong bytes.
			/// </summary>
			public  PriceInfosGroup PriceInfos
			{
				get
				{
					priceInfos.WrapForDecode(parentMessage, buffer, actingVersion);
					return priceInfos;
				}
			}

			/// <summary>
			/// Writes the group header at the current Limit, so call it after the root fields are
			/// set and before any entry is written.
			/// </summary>
			public PriceInfosGroup PriceInfosCount(int count)
			{
				priceInfos.WrapForEncode(parentMessage, buffer, count);
				return priceInfos;
			}

			public sealed class PriceInfosGroup
			{
				private VolumeCandleMessage_old parentMessage;
				private DirectBuffer buffer;
				private int blockLength;
				private int actingVersion;
				private int count;
				private int index;
				private int offset;

				private readonly PriceInfoGroupSizeEncoding dimensions = new PriceInfoGroupSizeEncoding();

				public const int SbeBlockLength = 24;
				public const int SbeHeaderSize = 6;

				public PriceInfosGroup()
				{
				}

				public void WrapForDecode(
					VolumeCandleMessage_old parentMessage, DirectBuffer buffer, int actingVersion)
				{
					this.parentMessage = parentMessage;
					this.buffer = buffer;
					// The header always sits at the parent's current Limit, which is the end of
					// the root block when this is called in order.
					dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
					blockLength = dimensions.BlockLength;
					count = (int)dimensions.NumInGroup;
					this.actingVersion = actingVersion;
					// Starts before the first entry so that the first Next moves to entry 0.
					index = -1;
					parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
				}

				public void WrapForEncode(
					VolumeCandleMessage_old parentMessage, DirectBuffer buffer, int count)
				{
					// The cast to uint turns a negative count into a large value, so it fails this
					// check too. For example, -1 becomes 4294967295, which is above the limit.
					if ((uint)count > 4294967294u)
					{
						throw new ArgumentOutOfRangeException("count", count, "Valid range is [0, 4294967294]");
					}

					this.parentMessage = parentMessage;
					this.buffer = buffer;
					dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
					dimensions.BlockLength = (UInt16)SbeBlockLength;
					dimensions.NumInGroup = (uint)count;
					index = -1;
					this.count = count;
					// Encoding always uses 24-byte entries. Decoding takes the length from the
					// header, so longer entries are stepped over whole.
					blockLength = SbeBlockLength;
					parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
				}

				public int ActingBlockLength
				{
					get { return blockLength; }
				}

				public int Count
				{
					get { return count; }
				}

				public bool HasNext
				{
					get { return index + 1 < count; }
				}

				public PriceInfosGroup Next()
				{
					// Throws once every entry has been visited. With a count of 0, the first call
					// throws.
					if (index + 1 >= count)
					{
						throw new InvalidOperationException();
					}

					// Each entry begins where the previous one ended. With the root at offset 0,
					// entry 0 spans 50 to 74 and entry 1 spans 74 to 98.
					offset = parentMessage.Limit;
					parentMessage.Limit = offset + blockLength;
					++index;

					return this;
				}

				/// <summary>
				/// Yields the same group object each time, moved to the next entry, so read an
				/// entry's values before advancing.
				/// </summary>
				public IEnumerator GetEnumerator()
				{
					while (HasNext)
					{
						yield return Next();
					}
				}

				/// <summary>
				/// The entry holds six 4-byte fields at offsets 0 to 20, relative to the entry's
				/// own offset set by Next, which fill the 24-byte block.
				/// </summary>
				public const uint PriceNullValue = 4294967295;
				public const uint PriceMinValue = 0;
				public const uint PriceMaxValue = 4294967294;

				public uint Price
				{
					get
					{
						return buffer.Uint32GetLittleEndian(offset + 0);
					}
					set
					{
						buffer.Uint32PutLittleEndian(offset + 0, value);
					}
				}

				public const uint BidVolumeNullValue = 4294967295;
				public const uint BidVolumeMinValue = 0;
				public const uint BidVolumeMaxValue = 4294967294;

				public uint BidVolume
				{
					get
					{
						return buffer.Uint32GetLittleEndian(offset + 4);
					}
					set
					{
						buffer.Uint32PutLittleEndian(offset + 4, value);
					}
				}

				public const uint AskVolumeNullValue = 4294967295;
				public const uint AskVolumeMinValue = 0;
				public const uint AskVolumeMaxValue = 4294967294;

				public uint AskVolume
				{
					get
					{
						return buffer.Uint32GetLittleEndian(offset + 8);
					}
					set
					{
						buffer.Uint32PutLittleEndian(offset + 8, value);
					}
				}

				public const uint BetweenVolumeNullValue = 4294967295;
				public const uint BetweenVolumeMinValue = 0;
				public const uint BetweenVolumeMaxValue = 4294967294;

				public uint BetweenVolume
				{
					get
					{
						return buffer.Uint32GetLittleEndian(offset + 12);
					}
					set
					{
						buffer.Uint32PutLittleEndian(offset + 12, value);
					}
				}

				/// <summary>
				/// Ticks and Time are signed, unlike the volume fields, and follow the signed null
				/// rule.
				/// </summary>
				public const int TicksNullValue = -2147483648;
				public const int TicksMinValue = -2147483647;
				public const int TicksMaxValue = 2147483647;

				public int Ticks
				{
					get
					{
						return buffer.Int32GetLittleEndian(offset + 16);
					}
					set
					{
						buffer.Int32PutLittleEndian(offset + 16, value);
					}
				}

				public const int TimeNullValue = -2147483648;
				public const int TimeMinValue = -2147483647;
				public const int TimeMaxValue = 2147483647;

				public int Time
				{
					get
					{
						return buffer.Int32GetLittleEndian(offset + 20);
					}
					set
					{
						buffer.Int32PutLittleEndian(offset + 20, value);
					}
				}
			}
		}
}
