/*
 * Describes a command as a required name plus an ordered list of string arguments, and
 * WatchDogClient's OnProcess takes this type.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace WatchDog.Common.Monitoring
{
    [ProtoContract(Name = @"CommandValue")]
    [Serializable]
    public class CommandValue : IExtensible
    {
        private string _Name;
        [ProtoMember(1, IsRequired = true, Name = @"Name", DataFormat = DataFormat.Default)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// The list is created with the object and has no setter, so it is never null and callers
        /// fill it in place.
        /// </summary>
        private readonly List<string> _Args = new List<string>();
        [ProtoMember(2, Name = @"Args", DataFormat = DataFormat.Default)]
        public List<string> Args
        {
            get { return _Args; }
        }
        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
