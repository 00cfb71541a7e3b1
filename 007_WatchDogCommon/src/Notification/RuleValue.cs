/*
 * Reports the state of one rule: the source, metric and rule it belongs to, its warning level and
 * whether it is triggered. All five fields are required, so each is written even at its default,
 * such as an untriggered rule at level None.
 */
using ProtoBuf;
using System;

namespace WatchDog.Common.Notification
{
    [ProtoContract(Name = @"RuleValue")]
    [Serializable]
    public class RuleValue : IExtensible
    {
        /// <summary>
        /// The three ids are plain strings, and no format or match between them is checked here.
        /// </summary>
        private string _SourceId;
        [ProtoMember(1, IsRequired = true, Name = @"SourceId", DataFormat = DataFormat.Default)]
        public string SourceId
        {
            get { return _SourceId; }
            set { _SourceId = value; }
        }

        private string _MetricId;
        [ProtoMember(2, IsRequired = true, Name = @"MetricId", DataFormat = DataFormat.Default)]
        public string MetricId
        {
            get { return _MetricId; }
            set { _MetricId = value; }
        }

        private string _RuleId;
        [ProtoMember(3, IsRequired = true, Name = @"RuleId", DataFormat = DataFormat.Default)]
        public string RuleId
        {
            get { return _RuleId; }
            set { _RuleId = value; }
        }

        private RuleWarningLevels _WarningLevel;
        /// <summary>
        /// The level travels as its number, so the ProtoEnum values below, not the names, are what
        /// must stay stable.
        /// </summary>
        [ProtoMember(4, IsRequired = true, Name = @"WarningLevel", DataFormat = DataFormat.TwosComplement)]
        public RuleWarningLevels WarningLevel
        {
            get { return _WarningLevel; }
            set { _WarningLevel = value; }
        }

        private bool _IsTriggered;
        /// <summary>
        /// IsTriggered uses tag 10, leaving 5 to 9 unused between it and the identifying fields.
        /// </summary>
        [ProtoMember(10, IsRequired = true, Name = @"IsTriggered", DataFormat = DataFormat.Default)]
        public bool IsTriggered
        {
            get { return _IsTriggered; }
            set { _IsTriggered = value; }
        }

        [ProtoContract(Name = @"RuleWarningLevels")]
        public enum RuleWarningLevels
        {
            [ProtoEnum(Name = @"None", Value = 0)]
            None = 0,

            [ProtoEnum(Name = @"Low", Value = 1)]
            Low = 1,

            [ProtoEnum(Name = @"Medium", Value = 2)]
            Medium = 2,

            [ProtoEnum(Name = @"High", Value = 3)]
            High = 3,

            [ProtoEnum(Name = @"Critical", Value = 4)]
            Critical = 4,
        }
        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

}
