/*
 * Defines a protobuf-net message that holds a long Id and a state for it. Both fields are
 * required, so both are always written.
 */
using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using ProtoBuf;
namespace BRARIVIA.Core.Server.Auth
{
    [ProtoContract(Name = "SystemMessageStateValue")]
    [Serializable]
    public class SystemMessageStateValue : ProtoBuf.IExtensible
    {
        /// <summary>
        /// No member has value 0. A new instance's State is therefore 0, which matches no named
        /// state until it is assigned.
        /// </summary>
        [ProtoContract(Name = @"SystemMessageStates")]
        public enum SystemMessageStates
        {
            [ProtoEnum(Name = @"Shown", Value = 2)]
            Shown = 2,
            
            [ProtoEnum(Name = @"MarkedDontShowAgain", Value = 3)]
            MarkedDontShowAgain = 3,
            
            [ProtoEnum(Name = @"LinkOpened", Value = 5)]
            LinkOpened = 5,
        }
        
        private long _Id;
        private SystemMessageStateValue.SystemMessageStates _State;
        private IExtension extensionObject;
        
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long Id
        {
            get => _Id;
            set => _Id = value;
        }

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"State", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public SystemMessageStateValue.SystemMessageStates State
        {
            get => _State;
            set => _State = value;
        }

        /// <summary>
        /// Holds unknown wire fields so they round-trip.
        /// </summary>
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}
