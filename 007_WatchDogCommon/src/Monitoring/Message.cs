/*
 * Forms the envelope one process reports with: a required id followed by four repeated lists of
 * metrics, log items, commands and message entries. WatchDogClient serializes it through
 * ProtobufSerializer<Message>.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Utils.Common;

namespace WatchDog.Common.Monitoring
{
    [ProtoContract(Name = @"Message")]
    [Serializable]
    public class Message : IExtensible
    {
        private long _ProcessId;
        [ProtoMember(1, IsRequired = true, Name = @"ProcessId", DataFormat = DataFormat.TwosComplement)]
        public long ProcessId
        {
            get { return _ProcessId; }
            set { _ProcessId = value; }
        }

        /// <summary>
        /// Each list is built with the object and exposed without a setter, so it is never null. An
        /// empty list writes no entries, and deserialization appends into the existing instance.
        /// </summary>
        private readonly List<MetricValue> _Metrics = new List<MetricValue>();
        /// <summary>
        /// Tags 10 to 13 leave 2 to 9 unused; changing a tag breaks reading of data already
        /// written.
        /// </summary>
        [ProtoMember(10, Name = @"Metrics", DataFormat = DataFormat.Default)]
        public List<MetricValue> Metrics
        {
            get { return _Metrics; }
        }

        private readonly List<LogItem> _Logs = new List<LogItem>();
        [ProtoMember(11, Name = @"Logs", DataFormat = DataFormat.Default)]
        public List<LogItem> Logs
        {
            get { return _Logs; }
        }

        private readonly List<CommandValue> _Commands = new List<CommandValue>();
        [ProtoMember(12, Name = @"Commands", DataFormat = DataFormat.Default)]
        public List<CommandValue> Commands
        {
            get { return _Commands; }
        }

        private readonly List<MessageValue> _Messages = new List<MessageValue>();
        [ProtoMember(13, Name = @"Messages", DataFormat = DataFormat.Default)]
        public List<MessageValue> Messages
        {
            get { return _Messages; }
        }

        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        public override string ToString()
        {
            // Delegates to the ReflectionToString extension from Utils.Common instead of listing
            // the fields by hand.
            return this.ReflectionToString();
        }
    }
}
