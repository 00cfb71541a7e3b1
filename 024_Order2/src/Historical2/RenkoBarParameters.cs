/*
 * Protobuf message for Renko bar settings: a required brick size plus an optional null-brick limit
 * that is written only once set.
 */
using ProtoBuf;

namespace Historical2
{
    [ProtoContract]
    public class RenkoBarParameters : IExtensible
    {
        private uint _brickSize;
        private uint? _maxNullBricks;

        private IExtension _extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
            Extensible.GetExtensionObject(ref this._extensionObject, createIfMissing);

        /// <summary>
        /// Because _brickSize is not nullable and the member is required, field 1 is always
        /// written, 0 included.
        /// </summary>
        [ProtoMember(1, Name = "brick_size", IsRequired = true)]
        public uint BrickSize
        {
            get => this._brickSize;
            set => this._brickSize = value;
        }

        [ProtoMember(2, Name = "max_null_bricks", IsRequired = false)]
        public uint MaxNullBricks
        {
            get => this._maxNullBricks ?? 0U;
            // Wrapping the value marks it present, so MaxNullBricks = 0 is still sent;
            // ResetMaxNullBricks omits it again.
            set => this._maxNullBricks = new uint?(value);
        }

        public bool ShouldSerializeMaxNullBricks() => this._maxNullBricks.HasValue;

        public void ResetMaxNullBricks() => this._maxNullBricks = new uint?();
    }
}
