/*
 * Pairs a required metric name with five optional typed slots at tags 100 to 104: a double, a
 * bool, a string, a long for dates and a long for durations. Nothing here keeps more than one slot
 * filled, so a reader has to check each slot for null to find the value.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

namespace WatchDog.Common.Monitoring
{    

    [ProtoContract(Name = @"MetricValue")]
    [Serializable]
    public class MetricValue : IExtensible
    {
        private string _Name;
        [ProtoMember(1, IsRequired = true, Name = @"Name", DataFormat = DataFormat.Default)]
        public string Name
        {
            get { return _Name ; }
            set { _Name  = value; }
        }

        /// <summary>
        /// DecimalValue carries a double, not a decimal; [DefaultValue(null)] marks null as the
        /// slot's default, so an empty slot is left out.
        /// </summary>
        private DecimalMetricValue _DecimalValue;
        [ProtoMember(100, IsRequired = false, Name = @"DecimalValue", DataFormat = DataFormat.Default)]
        [DefaultValue(null)]
        public DecimalMetricValue DecimalValue
        {
            get { return _DecimalValue ; }
            set { _DecimalValue  = value; }
        }

        private BooleanMetricValue _BooleanValue;
        [ProtoMember(101, IsRequired = false, Name = @"BooleanValue", DataFormat = DataFormat.Default)]
        [DefaultValue(null)]
        public BooleanMetricValue BooleanValue
        {
            get { return _BooleanValue ; }
            set { _BooleanValue  = value; }
        }

        private StringMetricValue _StringValue;
        [ProtoMember(102, IsRequired = false, Name = @"StringValue", DataFormat = DataFormat.Default)]
        [DefaultValue(null)]
        public StringMetricValue StringValue
        {
            get { return _StringValue ; }
            set { _StringValue  = value; }
        }

        /// <summary>
        /// DateValue wraps a long, so any DateTime has to be turned into a number by whoever fills
        /// it.
        /// </summary>
        private DateTimeMetricValue _DateValue;
        [ProtoMember(103, IsRequired = false, Name = @"DateValue", DataFormat = DataFormat.Default)]
        [DefaultValue(null)]
        public DateTimeMetricValue DateValue
        {
            get { return _DateValue ; }
            set { _DateValue  = value; }
        }

        private TimeSpanMetricValue _TimeSpanValue;
        [ProtoMember(104, IsRequired = false, Name = @"TimeSpanValue", DataFormat = DataFormat.Default)]
        [DefaultValue(null)]
        public TimeSpanMetricValue TimeSpanValue
        {
            get { return _TimeSpanValue ; }
            set { _TimeSpanValue  = value; }
        }

        private IExtension extensionObject;

        /// <summary>
        /// The field is passed by ref so protobuf-net's helper can create the extension object on
        /// first use when createIfMissing is true; it keeps fields with unknown tags so they can be
        /// written back.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
