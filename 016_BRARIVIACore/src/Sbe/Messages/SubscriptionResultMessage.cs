/*
 * Encodes and decodes a message with an 8-byte fixed block holding a little-endian 64-bit request
 * id, followed by a repeating group of results. Each result is a 64-bit contract id and a one-byte
 * reject reason. The message and its nested group share one buffer and one running Limit. Wrapping
 * sets Limit just past the fixed block, the group header is read or written at Limit and moves it
 * on by 4, and each Next places the current entry at Limit and moves it on by the entry block
 * length. Fields must therefore be visited in wire order: wrap, then Results or ResultsCount once,
 * then Next for every entry.
 */
#pragma warning disable 1591

using System;
using System.Collections;

namespace BRARIVIA.Core.Sbe.Messages
{
    public sealed class SubscriptionResultMessage : ISbeMessage
    {
        public const ushort Block_Length        = (ushort)8;
        public const ushort Template_Id         = (ushort)26;
        public const ushort Schema_Id           = (ushort)1;
        public const ushort Schema_Version      = (ushort)5;
        public const string Semantic_Type       = "";
        /// <summary>
        /// Always this instance, since both constructors go through the parameterless one; it is
        /// handed to the group so that entries move the message's own Limit.
        /// </summary>
        private readonly SubscriptionResultMessage m_parentMessage;
        private DirectBuffer m_buffer;
        private int m_offset;
        /// <summary>
        /// End of the bytes encoded or decoded so far, as an absolute buffer position; the group
        /// header and each entry advance it.
        /// </summary>
        private int m_limit;
        private int m_actingBlockLength;
        private int m_actingVersion;
        /// <summary>
        /// The null sentinel for RequestId is long.MinValue, so the valid range starts one above
        /// it.
        /// </summary>
        public const long RequestIdNullValue = -9223372036854775808L;
        public const long RequestIdMinValue  = -9223372036854775807L;
        public const long RequestIdMaxValue  = 9223372036854775807L;
        public const long ResultsId = 2L;
        /// <summary>
        /// One group view, rewrapped by each call to Results or ResultsCount instead of a new
        /// instance per call.
        /// </summary>
        private readonly ResultsGroup m_results = new ResultsGroup();

        public SubscriptionResultMessage()
        {
            m_parentMessage = this;
        }

        public SubscriptionResultMessage(int headerSize)
            :this()
        {
            // Allocates room for the header, the fixed block and the results group header only. Any
            // results group entries must fit in a buffer that CheckLimit accepts.
            WrapForEncode(new DirectBuffer(headerSize + Block_Length + ResultsGroup.SbeHeaderSize), headerSize);
        }

        public ushort BlockLength
        {
            get { return (ushort)8; }
        }

        public ushort TemplateId
        {
            get { return (ushort)26; }
        }

        public ushort SchemaId
        {
            get { return (ushort)1; }
        }

        public ushort SchemaVersion
        {
            get { return (ushort)5; }
        }

        public string SemanticType
        {
            get { return ""; }
        }

        public DirectBuffer DirectBuffer
        {
            get { return m_buffer; }
        }

        public int Offset
        {
            get { return m_offset; }
        }

        /// <summary>
        /// Resets the acting length and version to this schema's own values and puts Limit just
        /// past the fixed block, where the group header goes; m_buffer is assigned first because
        /// the Limit setter checks against it.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            m_buffer = buffer;
            m_offset = offset;
            m_actingBlockLength = Block_Length;
            m_actingVersion = Schema_Version;
            Limit = offset + m_actingBlockLength;
        }

        /// <summary>
        /// actingBlockLength comes from the caller, so if a sender's fixed block is longer or
        /// shorter than 8 bytes, the group header is still sought right after it.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            m_buffer = buffer;
            m_offset = offset;
            m_actingBlockLength = actingBlockLength;
            m_actingVersion = actingVersion;
            Limit = offset + m_actingBlockLength;
        }

        /// <summary>
        /// Counts from the message start, not the buffer start; e.g. offset 8 with two entries
        /// encoded gives Limit 38 and Size 30 (8 fixed + 4 header + 2 × 9).
        /// </summary>
        public int Size
        {
            get
            {
                return m_limit - m_offset;
            }
        }

        public int Limit
        {
            get
            {
                return m_limit;
            }

            set
            {
                // The new value is passed to CheckLimit before it is stored, so an overrunning
                // header or entry meets that check at the Limit move, and m_limit keeps its old
                // value if the check throws.
                m_buffer.CheckLimit(value);
                m_limit = value;
            }
        }
        public long RequestId
        {
            get
            {
                // Read at fixed offset 0 of the block, independent of Limit, so it can be accessed
                // before or after the group.
                return m_buffer.Int64GetLittleEndian(m_offset + 0);
            }
            set
            {
                m_buffer.Int64PutLittleEndian(m_offset + 0, value);
            }
        }

        public ResultsGroup Results
        {
            get
            {
                // Each get rewraps the group at the current Limit and moves Limit past the group
                // header, so reading Results a second time would treat later bytes as a new
                // header.
                m_results.WrapForDecode(m_parentMessage, m_buffer, m_actingVersion);
                return m_results;
            }
        }

        
        /// <summary>
        /// Writes the group header at the current Limit; call Next once per entry afterwards,
        /// before setting that entry's fields.
        /// </summary>
        public ResultsGroup ResultsCount(int count)                              
        {                                                                       
            m_results.WrapForEncode(m_parentMessage, m_buffer, count);
            return m_results;                                                  
        }                                                                       
        /// <summary>
        /// Cursor over the group's entries: one instance is reused for every entry, with m_offset
        /// pointing at the current one.
        /// </summary>
        public sealed class ResultsGroup                                
        {                                                                       
            private SubscriptionResultMessage m_parentMessage;
            private DirectBuffer m_buffer;
            private int m_blockLength;
            private int m_actingVersion;
            private int m_count;
            private int m_index;
            private int m_offset;                                               
            /// <summary>
            /// Encoded entry size is 8 bytes of ContractId plus 1 byte of Result; SbeHeaderSize is
            /// the 4-byte size header written before the entries.
            /// </summary>
            public const int SbeBlockLength = 9;
            public const int SbeHeaderSize = 4;
            public const long ContractIdNullValue = -9223372036854775808L;
            public const long ContractIdMinValue = -9223372036854775807L;
            public const long ContractIdMaxValue = 9223372036854775807L;
                                                                                
            private readonly GroupSizeEncoding m_dimensions = new GroupSizeEncoding();
                                                                                
            public void WrapForDecode(SubscriptionResultMessage parentMessage, DirectBuffer buffer, int actingVersion)
            {
                m_parentMessage = parentMessage;
                m_buffer = buffer;
                // The header sits at the parent's current Limit, and its block length sets the
                // entry stride rather than SbeBlockLength, so entries longer than 9 bytes are
                // stepped over whole.
                m_dimensions.Wrap(buffer, parentMessage.Limit, actingVersion); 
                m_blockLength = m_dimensions.BlockLength;                        
                m_count = m_dimensions.NumInGroup;                               
                m_actingVersion = actingVersion;                                        
                // -1 means no entry is selected yet; the first Next moves to index 0.
                m_index = -1;                                                    
                m_parentMessage.Limit = (parentMessage.Limit + SbeHeaderSize);
            }                                                                   
                                                                                
            public void WrapForEncode(SubscriptionResultMessage parentMessage, DirectBuffer buffer, int count)
            {                                                                   
                // Rejected before anything is written, so the buffer and Limit stay unchanged on a
                // bad count.
                if (count < 0 || count > 65534)
                {                                                               
                    throw new ArgumentOutOfRangeException("count", count, "outside the range: [0,65534]");
                }                                                               
                                                                                
                m_parentMessage = parentMessage;
                m_buffer  = buffer;
                m_dimensions.Wrap(buffer, parentMessage.Limit, m_actingVersion); 
                                                                                
                                                   
                m_dimensions.BlockLength = SbeBlockLength;                    
                                                                                
                m_dimensions.NumInGroup = (ushort)count;                         
                m_index = -1;                                                    
                m_count = count;                                                 
                m_blockLength = SbeBlockLength;
                // The entries follow right after; e.g. with Limit at 16 after the fixed block, the
                // header takes bytes 16 to 19 and the first Next puts entry 0 at 20.
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;       
            }                                                                   

            public int ActingBlockLength { get { return m_blockLength; } }
                                                                                
            public int Count { get { return m_count; } }
                                                                                
            public bool HasNext { get { return m_index + 1 < m_count; } }
                                                                                
            /// <summary>
            /// Throws once all Count entries have been visited, and on the first call when Count is
            /// 0.
            /// </summary>
            public ResultsGroup Next()                                    
            {                                                                   
                if (m_index + 1 >= m_count)                                        
                {                                                               
                    throw new InvalidOperationException();
                }                                                               
                                                                                
                // Entries lie back to back: entry 0 starts where the header ended and each later
                // one where the previous ended, e.g. 20, then 29 with a 9-byte block.
                m_offset = m_parentMessage.Limit;
                m_parentMessage.Limit = m_offset + m_blockLength;              
                ++m_index;                                                      
                
                return this;                                                    
            }                                                                   
                                                                                
            /// <summary>
            /// Yields this same instance for every entry, so its fields must be read before moving
            /// on; enumerating also advances the shared Limit.
            /// </summary>
            public IEnumerator GetEnumerator()                                  
            {                                                                   
                while (HasNext)                                
                {  
                    yield return Next();                                        
                }                                                               
            }                                                                   

            /// <summary>
            /// Little-endian 64-bit value at the start of the current entry, meaningful only after
            /// Next has set m_offset.
            /// </summary>
            public long ContractId
            {
                get
                {
                    return m_buffer.Int64GetLittleEndian(m_offset + 0);
                }
                set
                {
                    m_buffer.Int64PutLittleEndian(m_offset + 0, value);
                }
            }

            /// <summary>
            /// Stored as a single byte at offset 8 of the entry, right after ContractId.
            /// </summary>
            public SbeMarketDataRejectReasons Result
            {
                get
                {
                    return (SbeMarketDataRejectReasons)m_buffer.Uint8Get(m_offset + 8);
                }
                set
                {
                    m_buffer.Uint8Put(m_offset + 8, (byte)value);
                }
            }
        }
    }
}
#pragma warning restore 1591
