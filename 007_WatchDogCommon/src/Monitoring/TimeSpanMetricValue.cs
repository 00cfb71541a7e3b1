/*
 * Stores one optional long for the TimeSpan slot of MetricValue. The type holds no TimeSpan
 * itself, so the unit of the long is set by the code that fills it. Presence lives in the nullable
 * field, as in the other wrappers.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace WatchDog.Common.Monitoring
{
    [ProtoContract(Name = @"TimeSpanMetricValue")]
    [Serializable]
    public class TimeSpanMetricValue : IExtensible
    {
        private long? _Value;

        [ProtoMember(2, IsRequired = false, Name = @"Value", DataFormat = DataFormat.TwosComplement)]
        public long Value
        {
            get { return _Value ?? default(long); }
            set { _Value = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool ValueSpecified
        {
            get { return _Value != null; }
            set
            {
                // Example: a fresh instance given ValueSpecified = true reads Value 0 and is now
                // written; setting the flag back to false clears the field.
                if (value == (_Value == null))
                    _Value = value
                        ? this.Value
                        : (long?)null;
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
