/*
 * Wraps one optional string for MetricValue's text slot. Presence is tracked by whether the field
 * is null and is exposed through ValueSpecified for the ShouldSerialize/Reset pair.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace WatchDog.Common.Monitoring
{
    [ProtoContract(Name = @"StringMetricValue")]
    [Serializable]
    public class StringMetricValue : IExtensible
    {
        private string _Value;

        [ProtoMember(2, IsRequired = false, Name = @"Value", DataFormat = DataFormat.Default)]
        public string Value
        {
            // Unset reads as an empty string; unlike the value-type wrappers, assigning null
            // through Value also clears presence.
            get { return _Value ?? ""; }
            set { _Value = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool ValueSpecified
        {
            get { return _Value != null; }
            set
            {
                // Turning presence on over null stores an empty string.
                if (value == (_Value == null))
                    _Value = value
                        ? this.Value
                        : null;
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
