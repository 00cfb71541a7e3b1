/*
 * Protobuf message for one Renko bar, carrying timing, scaled prices, brick bounds, direction and
 * volume. Scalar members are stored as nullables, so each ShouldSerialize method tells the
 * serializer whether that member was set, while the getters fall back to 0 or false. Each Reset
 * method restores the unset state. Wire fields this class does not map are kept in the extension
 * object.
 */
using System;
using Cqg;
using ProtoBuf;

namespace Historical2
{
    [ProtoContract]
    public class RenkoBar : IExtensible
    {
        /// <summary>
        /// Null means absent on the wire; the public getters cannot reveal this, so callers check
        /// the matching ShouldSerialize method.
        /// </summary>
        private long? _barUtcTime;
        private int? _index;
        private long? _tradeDate;
        private long? _scaledOpenPrice;
        private long? _scaledHighPrice;
        private long? _scaledLowPrice;
        private long? _scaledClosePrice;
        private long? _scaledRenkoHighPrice;
        private long? _scaledRenkoLowPrice;
        private bool? _up;
        private ulong? _scaledVolume;
        private Cqg.Decimal _volume;
        private ulong? _tickVolume;
        private bool? _firstBarOfSession;
        private ContinuationSegment _continuationSegment;

        private IExtension _extensionObject;

        /// <summary>
        /// When asked to, lazily creates the store for fields this class does not map, so they are
        /// kept across a read and a write.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
            Extensible.GetExtensionObject(ref this._extensionObject, createIfMissing);

        /// <summary>
        /// ZigZag maps signed values so that small magnitudes of either sign encode in few bytes;
        /// tags 1 to 9 all use it.
        /// </summary>
        [ProtoMember(1, Name = "bar_utc_time", DataFormat = DataFormat.ZigZag)]
        public long BarUtcTime
        {
            get => this._barUtcTime ?? 0L;
            // Wrapping the value marks it present even when it is 0, so BarUtcTime = 0 is still
            // written.
            set => this._barUtcTime = new long?(value);
        }

        public bool ShouldSerializeBarUtcTime() => this._barUtcTime.HasValue;

        /// <summary>
        /// Clearing makes the field absent again; the getter then returns 0, the same as for a bar
        /// where it was never set.
        /// </summary>
        public void ResetBarUtcTime() => this._barUtcTime = new long?();

        [ProtoMember(2, Name = "index", DataFormat = DataFormat.ZigZag)]
        public int Index
        {
            get => this._index ?? 0;
            set => this._index = new int?(value);
        }

        public bool ShouldSerializeIndex() => this._index.HasValue;

        public void ResetIndex() => this._index = new int?();

        [ProtoMember(3, Name = "trade_date", DataFormat = DataFormat.ZigZag)]
        public long TradeDate
        {
            get => this._tradeDate ?? 0L;
            set => this._tradeDate = new long?(value);
        }

        public bool ShouldSerializeTradeDate() => this._tradeDate.HasValue;

        public void ResetTradeDate() => this._tradeDate = new long?();

        /// <summary>
        /// Open, high, low and close are separate optional fields, so a partly filled bar writes
        /// only the prices that were assigned.
        /// </summary>
        [ProtoMember(4, Name = "scaled_open_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledOpenPrice
        {
            get => this._scaledOpenPrice ?? 0L;
            set => this._scaledOpenPrice = new long?(value);
        }

        public bool ShouldSerializeScaledOpenPrice() => this._scaledOpenPrice.HasValue;

        public void ResetScaledOpenPrice() => this._scaledOpenPrice = new long?();

        [ProtoMember(5, Name = "scaled_high_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledHighPrice
        {
            get => this._scaledHighPrice ?? 0L;
            set => this._scaledHighPrice = new long?(value);
        }

        public bool ShouldSerializeScaledHighPrice() => this._scaledHighPrice.HasValue;

        public void ResetScaledHighPrice() => this._scaledHighPrice = new long?();

        [ProtoMember(6, Name = "scaled_low_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledLowPrice
        {
            get => this._scaledLowPrice ?? 0L;
            set => this._scaledLowPrice = new long?(value);
        }

        public bool ShouldSerializeScaledLowPrice() => this._scaledLowPrice.HasValue;

        public void ResetScaledLowPrice() => this._scaledLowPrice = new long?();

        [ProtoMember(7, Name = "scaled_close_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledClosePrice
        {
            get => this._scaledClosePrice ?? 0L;
            set => this._scaledClosePrice = new long?(value);
        }

        public bool ShouldSerializeScaledClosePrice() => this._scaledClosePrice.HasValue;

        public void ResetScaledClosePrice() => this._scaledClosePrice = new long?();

        /// <summary>
        /// The Renko high and low are kept apart from the traded high and low at tags 5 and 6, and
        /// each is set independently.
        /// </summary>
        [ProtoMember(8, Name = "scaled_renko_high_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledRenkoHighPrice
        {
            get => this._scaledRenkoHighPrice ?? 0L;
            set => this._scaledRenkoHighPrice = new long?(value);
        }

        public bool ShouldSerializeScaledRenkoHighPrice() => this._scaledRenkoHighPrice.HasValue;

        public void ResetScaledRenkoHighPrice() => this._scaledRenkoHighPrice = new long?();

        [ProtoMember(9, Name = "scaled_renko_low_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledRenkoLowPrice
        {
            get => this._scaledRenkoLowPrice ?? 0L;
            set => this._scaledRenkoLowPrice = new long?(value);
        }

        public bool ShouldSerializeScaledRenkoLowPrice() => this._scaledRenkoLowPrice.HasValue;

        public void ResetScaledRenkoLowPrice() => this._scaledRenkoLowPrice = new long?();

        [ProtoMember(10, Name = "up", IsRequired = false)]
        public bool Up
        {
            // Unset reads as false, so a missing direction looks the same as Up = false unless
            // ShouldSerializeUp is checked.
            get => this._up ?? false;
            set => this._up = new bool?(value);
        }

        public bool ShouldSerializeUp() => this._up.HasValue;

        public void ResetUp() => this._up = new bool?();

        /// <summary>
        /// Obsolete only raises compile-time warnings; when set, the value is still written as
        /// field 11 alongside Volume.
        /// </summary>
        [ProtoMember(11, Name = "scaled_volume", IsRequired = false)]
        [Obsolete]
        public ulong ScaledVolume
        {
            get => this._scaledVolume ?? 0UL;
            set => this._scaledVolume = new ulong?(value);
        }

        public bool ShouldSerializeScaledVolume() => this._scaledVolume.HasValue;

        public void ResetScaledVolume() => this._scaledVolume = new ulong?();

        /// <summary>
        /// Tag 15 is numbered after tags 11 to 14 but sits here in source; wire identity comes from
        /// the number alone. There is no ShouldSerialize method for it, so whether it is written is
        /// left to the serializer's default handling of this type.
        /// </summary>
        [ProtoMember(15, Name = "volume", IsRequired = false)]
        public Cqg.Decimal Volume
        {
            get => this._volume;
            set => this._volume = value;
        }

        [ProtoMember(12, Name = "tick_volume", IsRequired = false)]
        public ulong TickVolume
        {
            get => this._tickVolume ?? 0UL;
            set => this._tickVolume = new ulong?(value);
        }

        public bool ShouldSerializeTickVolume() => this._tickVolume.HasValue;

        public void ResetTickVolume() => this._tickVolume = new ulong?();

        /// <summary>
        /// As with Up, false from the getter may mean unset; ShouldSerializeFirstBarOfSession tells
        /// the two apart.
        /// </summary>
        [ProtoMember(13, Name = "first_bar_of_session", IsRequired = false)]
        public bool FirstBarOfSession
        {
            get => this._firstBarOfSession ?? false;
            set => this._firstBarOfSession = new bool?(value);
        }

        public bool ShouldSerializeFirstBarOfSession() => this._firstBarOfSession.HasValue;

        public void ResetFirstBarOfSession() => this._firstBarOfSession = new bool?();

        /// <summary>
        /// Has no ShouldSerialize or Reset pair, unlike the scalar members above.
        /// </summary>
        [ProtoMember(14, Name = "continuation_segment", IsRequired = false)]
        public ContinuationSegment ContinuationSegment
        {
            get => this._continuationSegment;
            set => this._continuationSegment = value;
        }
    }
}
