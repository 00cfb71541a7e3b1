/*
 * Carries three required double fields as a protocol-buffer message through protobuf-net.
 * IsRequired makes each field be written even when it is 0.0, so a reader always sees an explicit
 * value. Any wire fields this class does not declare are kept in the extension object.
 */
using ProtoBuf;

namespace Metadata2
{
    [ProtoContract]
    public class TickSizeByPrice : IExtensible
    {
        private IExtension extensionObject;
        private double _TickSize;
        private double _TickValue;
        private double _BoundaryPrice;

        IExtension IExtensible.GetExtensionObject(
          bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        /// <summary>
        /// Tags 1 to 3 are the fields' identity on the wire, so changing one breaks the reading of
        /// data encoded earlier.
        /// </summary>
        [ProtoMember(1, Name = "tick_size", IsRequired = true)]
        public double TickSize
        {
            get => this._TickSize;
            set => this._TickSize = value;
        }

        [ProtoMember(2, Name = "tick_value", IsRequired = true)]
        public double TickValue
        {
            get => this._TickValue;
            set => this._TickValue = value;
        }

        [ProtoMember(3, Name = "boundary_price", IsRequired = true)]
        public double BoundaryPrice
        {
            get => this._BoundaryPrice;
            set => this._BoundaryPrice = value;
        }
    }
}
