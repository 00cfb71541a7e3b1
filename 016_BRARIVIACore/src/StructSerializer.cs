/// <summary>
/// Forwards calls through the shared context from SerializationContextProvider: each call passes a
/// fresh call token, an empty string and an argument array, then casts the untyped result to byte[]
/// or string. ProtoSerialize turns any object into a byte array with protobuf-net through a memory
/// stream. ProtoPayload is a protobuf contract of ten fields tagged 1 to 10. ModuleIdAttribute
/// attaches a single integer to a module.
/// </summary>
internal sealed class ProtoHelper
{
    /// <summary>
    /// The instance itself goes first in the argument array, followed by the three strings in
    /// order; a non-null result that is not a byte[] makes the cast throw InvalidCastException.
    /// </summary>
    public byte[] RequestBytes(string first, string second, string third)
    {
        object[] arguments = new object[4];
        arguments[0] = this;
        arguments[1] = first;
        arguments[2] = second;
        arguments[3] = third;
        return (byte[])SerializationContextProvider.GetSharedContext().Invoke(SerializationContextProvider.GetCallToken(), "", arguments);
    }
    /// <summary>
    /// This and the next two getters have identical bodies, passing no argument array and casting
    /// the result to string.
    /// </summary>
    private static string GetPrimaryText()
    {
        return (string)SerializationContextProvider.GetSharedContext().Invoke(SerializationContextProvider.GetCallToken(), "", null);
    }
    private static string GetSecondaryText()
    {
        return (string)SerializationContextProvider.GetSharedContext().Invoke(SerializationContextProvider.GetCallToken(), "", null);
    }
    private static string GetTertiaryText()
    {
        return (string)SerializationContextProvider.GetSharedContext().Invoke(SerializationContextProvider.GetCallToken(), "", null);
    }
    internal static byte[] ProtoSerialize(object value)
    {
        // ToArray copies the stream's contents, so the returned array stays valid after the using
        // block disposes the stream.
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
        {
            ProtoBuf.Serializer.Serialize<object>(stream, value);
            return stream.ToArray();
        }
    }
    /// <summary>
    /// The numbers in the ProtoMember attributes are the wire tags: properties can be renamed
    /// without changing the encoded form, but renumbering a tag breaks reading of bytes written
    /// earlier.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    private sealed class ProtoPayload
    {
        private long id;
        private string name;
        private byte[] payload;
        private string code;
        private string title;
        private bool enabled;
        private string note;
        private string label;
        private string extra;
        private string detail;
        [ProtoBuf.ProtoMemberAttribute(1)]
        public long Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        [ProtoBuf.ProtoMemberAttribute(2)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        [ProtoBuf.ProtoMemberAttribute(3)]
        public byte[] Payload
        {
            get
            {
                return payload;
            }
            set
            {
                payload = value;
            }
        }
        [ProtoBuf.ProtoMemberAttribute(4)]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }
        [ProtoBuf.ProtoMemberAttribute(5)]
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        [ProtoBuf.ProtoMemberAttribute(6)]
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }
        [ProtoBuf.ProtoMemberAttribute(7)]
        public string Note
        {
            get
            {
                return note;
            }
            set
            {
                note = value;
            }
        }
        [ProtoBuf.ProtoMemberAttribute(8)]
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }
        /// <summary>
        /// Tags 9 and 10 set IsRequired = false explicitly, which matches protobuf-net's default
        /// for the other members.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(9, IsRequired = false)]
        public string Extra
        {
            get
            {
                return extra;
            }
            set
            {
                extra = value;
            }
        }
        [ProtoBuf.ProtoMemberAttribute(10, IsRequired = false)]
        public string Detail
        {
            get
            {
                return detail;
            }
            set
            {
                detail = value;
            }
        }
    }
}
/// <summary>
/// The attribute can be placed only on a module, at most once per module, and is not inherited.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleIdAttribute : System.Attribute
{
    /// <summary>
    /// Public and readonly, so it is set only by the constructor and cannot change afterwards.
    /// </summary>
    public readonly int Value;
    public ModuleIdAttribute(int value)
    {
        Value = value;
    }
}
