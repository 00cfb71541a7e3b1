/*
 * Reports one source's state: its id, whether it is enabled, and a lifecycle state from the nested
 * enum. All three fields are required, so a disabled source in state None is still written field
 * by field.
 */
using ProtoBuf;
using System;

namespace WatchDog.Common.Notification
{
    [ProtoContract(Name = @"SourceStateValue")]
    [Serializable]
    public class SourceStateValue : IExtensible
    {
        private string _SourceId;
        [ProtoMember(1, IsRequired = true, Name = @"SourceId", DataFormat = DataFormat.Default)]
        public string SourceId
        {
            get { return _SourceId; }
            set { _SourceId = value; }
        }

        /// <summary>
        /// IsEnabled and State are separate fields, so a source can be disabled while its state
        /// still reads Started or Failed.
        /// </summary>
        private bool _IsEnabled;
        [ProtoMember(10, IsRequired = true, Name = @"IsEnabled", DataFormat = DataFormat.Default)]
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; }
        }

        private SourceStateValues _State;
        [ProtoMember(11, IsRequired = true, Name = @"State", DataFormat = DataFormat.TwosComplement)] 
        public SourceStateValues State
        {
            get { return _State; }
            set { _State = value; }
        }

        [ProtoContract(Name = @"SourceStateValues")]
        public enum SourceStateValues
        {
            [ProtoEnum(Name = @"None", Value = 0)]
            None = 0,

            [ProtoEnum(Name = @"Stopped", Value = 1)]
            Stopped = 1,

            [ProtoEnum(Name = @"Started", Value = 2)]
            Started = 2,

            [ProtoEnum(Name = @"Failed", Value = 3)]
            Failed = 3,
        }
        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
