/*
 * Records one log entry for the wire: a time as a signed long, a numeric level, a source and a
 * message text. Every field is marked required, so protobuf-net writes it even when it holds the
 * default.
 */
using ProtoBuf;
using System;

namespace WatchDog.Common.Monitoring
{
    [ProtoContract(Name = @"LogItem")]
    [Serializable]
    public class LogItem : IExtensible
    {
        private long _Time;
        /// <summary>
        /// TwosComplement writes the long as a plain varint, so a negative time costs ten bytes.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"Time", DataFormat = DataFormat.TwosComplement)]
        public long Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        private int _Level;
        /// <summary>
        /// Level is a bare int here, while MessageValue uses its MessageLevels enum; nothing in
        /// this type limits the range.
        /// </summary>
        [ProtoMember(2, IsRequired = true, Name = @"Level", DataFormat = DataFormat.TwosComplement)]
        public int Level
        {
            get { return _Level; }
            set { _Level = value; }
        }


        private string _Source;
        [ProtoMember(3, IsRequired = true, Name = @"Source", DataFormat = DataFormat.Default)]
        public string Source
        {
            get { return _Source; }
            set { _Source = value; }
        }


        private string _Message;
        [ProtoMember(4, IsRequired = true, Name = @"Message", DataFormat = DataFormat.Default)]
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
