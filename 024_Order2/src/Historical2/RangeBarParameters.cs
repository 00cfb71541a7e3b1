/*
 * Protobuf message for range bar settings: a required range size plus an optional null-bar limit
 * that is tracked as present or absent.
 */
using ProtoBuf;

namespace Historical2
{
    [ProtoContract]
    public class RangeBarParameters : IExtensible
    {
        private uint _rangeSize;
        private uint? _maxNullBars;

        private IExtension _extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
            Extensible.GetExtensionObject(ref this._extensionObject, createIfMissing);

        /// <summary>
        /// IsRequired on a plain uint means field 1 is always written, even when the size is 0.
        /// </summary>
        [ProtoMember(1, Name = "range_size", IsRequired = true)]
        public uint RangeSize
        {
            get => this._rangeSize;
            set => this._rangeSize = value;
        }

        [ProtoMember(2, Name = "max_null_bars", IsRequired = false)]
        public uint MaxNullBars
        {
            get => this._maxNullBars ?? 0U;
            set => this._maxNullBars = new uint?(value);
        }

        /// <summary>
        /// Setting any value, even 0, makes field 2 written; ResetMaxNullBars omits it again while
        /// the getter still reads 0.
        /// </summary>
        public bool ShouldSerializeMaxNullBars() => this._maxNullBars.HasValue;

        public void ResetMaxNullBars() => this._maxNullBars = new uint?();
    }
}
