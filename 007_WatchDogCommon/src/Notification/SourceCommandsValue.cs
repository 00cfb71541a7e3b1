/*
 * Addresses one command to one source: a required source id paired with a notification
 * CommandValue, both written on every message. One instance carries one command, so several
 * commands for a source need several instances.
 */
using ProtoBuf;
using System;

namespace WatchDog.Common.Notification
{
    [ProtoContract(Name = @"SourceCommandsValue")]
    [Serializable]
    public class SourceCommandsValue : IExtensible
    {
        private string _SourceId;
        [ProtoMember(1, IsRequired = true, Name = @"SourceId", DataFormat = DataFormat.Default)]
        public string SourceId
        {
            get { return _SourceId; }
            set { _SourceId = value; }
        }

        private CommandValue _Command;
        [ProtoMember(2, IsRequired = true, Name = @"Command", DataFormat = DataFormat.Default)]
        public CommandValue Command
        {
            get { return _Command; }
            set { _Command = value; }
        }

        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
