/*
 * Carries one optional double that MetricValue uses as its numeric slot. The nullable field tracks
 * whether a value was given, and ShouldSerializeValue and ResetValue tie serialization and reset
 * to that flag.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace WatchDog.Common.Monitoring
{
    [ProtoContract(Name = @"DecimalMetricValue")]
    [Serializable]
    public class DecimalMetricValue : IExtensible
    {
        private double? _Value;
        [ProtoMember(2, IsRequired = false, Name = @"Value", DataFormat = DataFormat.TwosComplement)]
        public double Value
        {
            // Unset reads as 0.0, but a stored 0.0 still counts as specified, so presence is never
            // inferred from the number.
            get { return _Value ?? default(double); }
            set { _Value = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool ValueSpecified
        {
            get { return _Value != null; }
            set
            {
                if (value == (_Value == null))
                    _Value = value
                        ? this.Value
                        : (double?)null;
            }
        }

        private bool ShouldSerializeValue() => ValueSpecified;
        private void ResetValue() => ValueSpecified = false;

        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
