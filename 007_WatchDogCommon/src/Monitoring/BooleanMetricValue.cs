/*
 * Holds one optional bool for protobuf-net and keeps "never set" apart from "false". The nullable
 * field records whether a value is present, and ValueSpecified reads and switches that flag.
 * ShouldSerializeValue and ResetValue follow the naming pattern serializers look up by reflection,
 * so an unset value is skipped.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace WatchDog.Common.Monitoring
{
    [ProtoContract(Name = @"BooleanMetricValue")]
    [Serializable]
    public class BooleanMetricValue : IExtensible
    {
        private bool? _Value;
        [ProtoMember(2, IsRequired = false, Name = @"Value", DataFormat = DataFormat.Default)]
        public bool Value
        {
            get { return _Value ?? default(bool); }
            set { _Value = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool ValueSpecified
        {
            get { return _Value != null; }
            set
            {
                // Acts only on a real change: setting true on an unset value stores false, and
                // setting false on a set value clears it; any other call does nothing.
                if (value == (_Value == null))
                    _Value = value
                        ? this.Value
                        : (bool?)null;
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
