/*
 * Carries one timestamped status message with a severity from the nested MessageLevels enum. All
 * three fields are required, and Message.Messages holds a list of these.
 */
using ProtoBuf;
using System;

namespace WatchDog.Common.Monitoring
{
    [ProtoContract(Name = @"MessageValue")]
    [Serializable]
    public class MessageValue : IExtensible
    {
        private long _Time;
        [ProtoMember(1, IsRequired = true, Name = @"Time", DataFormat = DataFormat.TwosComplement)]
        public long Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        private MessageLevels _Level;
        /// <summary>
        /// The enum is written as its integer, so the wire carries 0 to 4 and not the names.
        /// </summary>
        [ProtoMember(2, IsRequired = true, Name = @"Level", DataFormat = DataFormat.TwosComplement)]
        public MessageLevels Level
        {
            get { return _Level; }
            set { _Level = value; }
        }

        private string _Message;
        [ProtoMember(3, IsRequired = true, Name = @"Message", DataFormat = DataFormat.Default)]
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        [ProtoContract(Name = @"MessageLevels")]
        public enum MessageLevels
        {
            [ProtoEnum(Name = @"Debug", Value = 0)]
            Debug = 0,

            [ProtoEnum(Name = @"Info", Value = 1)]
            Info = 1,

            [ProtoEnum(Name = @"Warning", Value = 2)]
            Warning = 2,

            [ProtoEnum(Name = @"Error", Value = 3)]
            Error = 3,

            [ProtoEnum(Name = @"Fatal", Value = 4)]
            Fatal = 4,
        }
        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
