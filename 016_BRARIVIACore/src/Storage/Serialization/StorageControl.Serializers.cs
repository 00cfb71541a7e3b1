using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage.Messages;
using BRARIVIA.Core.Storage.Serialization.Strategies;
using BRARIVIA.Core.Models;
using System;
using System.Collections.Generic;
using BRARIVIA.Core.Storage;
using Utils.Common.Collections;

namespace BRARIVIA.Core.Storage.Serialization
{
    /// <summary>
    /// Provides functionality for serializing and de-serializing <see cref="IEntity"/> instances.
    /// </summary>
    /// <typeparam name="T">The type of entity to be handled by the serializer instance.</typeparam>
    public class SbeEntitySerializer<T> : IByteSerializer<T>, IDirectBufferSerializer<T>
    {
        /// <summary>
        /// The (common) message header wrapper, functioning as an evaluator of the relevant message sizes for other SBE messages, as well as abstracting away minor-protocol differences in this regard.
        /// </summary>
        private readonly ISbeMessageHeaderWrapper headerWrapper;

        /// <summary>
        /// The serialization strategy being employed by this instance.
        /// Provides functionality for matching the serialization and de-serialization strategies to the actual minor protocol being employed.
        /// </summary>
        private readonly ISbeSerializerStrategy<T> strategy;

        /// <summary>
        /// Initializes a new instance of the <see cref="SbeEntitySerializer{T}"/> class.
        /// </summary>
        /// <param name="headerWrapper">
        /// The (common) message header wrapper, functioning as an evaluator of the relevant message sizes for other SBE messages, as well as abstracting away minor-protocol differences in this regard.
        /// </param>
        /// <param name="strategy">
        /// The serialization strategy being employed by this instance.
        /// Provides functionality for matching the serialization and de-serialization strategies to the actual minor protocol being employed.
        /// </param>
        public SbeEntitySerializer(ISbeMessageHeaderWrapper headerWrapper, ISbeSerializerStrategy<T> strategy)
        {
            if (headerWrapper == null)
            {
                throw new ArgumentNullException(nameof(headerWrapper));
            }
            if (strategy == null)
            {
                throw new ArgumentNullException(nameof(strategy));
            }

            this.headerWrapper = headerWrapper;
            this.strategy = strategy;
        }

        // IStorageSerializer<T, byte[]>

        /// <summary>
        /// Creates a <see cref="ISerializationContext"/> for use with a byte[]-oriented serializer.
        /// </summary>
        /// <param name="contract">The contract for the security instrument that is going to be serialized by the instance that this method is called on.</param>
        /// <returns>A <see cref="ISerializationContext"/>.</returns>
        ISerializationContext IStorageSerializer<T, byte[]>.CreateContext(Contract contract) =>
            this.CreateContextCore(contract);

        /// <summary>
        /// Gets the minimum size required for a context-creation message as header, expressed as <see cref="int"/>.
        /// </summary>
        /// <returns>A value expressed as <see cref="int"/>.</returns>
        int IStorageSerializer<T, byte[]>.GetContextSize() =>
            this.GetContextSizeCore();

        /// <summary>
        /// Serializes the specified <see cref="ISerializationContext"/> into a byte[].
        /// </summary>
        /// <param name="context">The context to be serialized.</param>
        /// <returns>A byte[] containing the serialized data.</returns>
        byte[] IStorageSerializer<T, byte[]>.SerializeContext(ISerializationContext context)
        {
            // The byte[] returned is the buffer's own array, read before the using block disposes
            // the buffer.
            using (DirectBuffer buffer = this.SerializeCore(context))
            {
                return buffer.Buffer;
            }
        }

        /// <summary>
        /// De-serializes the specified byte[] to a valid instance of <see cref="ISerializationContext"/>, containing the serialization context of the serialized data contained by the byte[].
        /// </summary>
        /// <param name="contract">The contract metadata applicable to the security instrument whose data will be handled by this serializer.</param>
        /// <param name="data">A byte[] containing the serialized data.</param>
        /// <returns>A valid instance of <see cref="ISerializationContext"/> for the de-serialized context data.</returns>
        ISerializationContext IStorageSerializer<T, byte[]>.DeserializeContext(Contract contract, byte[] data)
        {
            using (var buffer = new DirectBuffer(data))
            {
                return this.ReadContext(contract, buffer);
            }
        }

        /// <summary>
        /// Serializes the specified entity instance of type <typeparamref name="T"/> to a byte[], returning a value that indicates whether the returned data was serialized during context-creation or not.
        /// </summary>
        /// <param name="context">The serialization context to use when serializing the entity instance.</param>
        /// <param name="instance">The instance to be serialized.</param>
        /// <param name="containsContext">A value that indicates whether the returned data was serialized during context-creation or not.</param>
        /// <returns>A serialized byte[] instance.</returns>
        byte[] IStorageSerializer<T, byte[]>.Serialize(ISerializationContext context, T instance, out bool containsContext)
        {
            using (DirectBuffer buffer = this.SerializeCore(context, instance, out containsContext))
            {
                return buffer.Buffer;
            }
        }

        /// <summary>
        /// Serializes the specified entity instances of type <typeparamref name="T"/> to a byte[], returning a value that indicates whether the returned data was serialized during context-creation or not.
        /// </summary>
        /// <param name="context">The serialization context to use when serializing the entity instances.</param>
        /// <param name="collection">The entity instances to be serialized.</param>
        /// <param name="containsContext">A value that indicates whether the returned data was serialized during context-creation or not.</param>
        /// <returns>A serialized byte[] instance.</returns>
        byte[] IStorageSerializer<T, byte[]>.Serialize(ISerializationContext context, IEnumerable<T> collection, out bool containsContext)
        {
            using (DirectBuffer buffer = this.SerializeCore(context, collection, out containsContext))
            {
                return buffer.Buffer;
            }
        }

        /// <summary>
        /// De-serializes the serialized entity of type <typeparamref name="T"/> from the specified byte[], using the serialization context contained by the byte[].
        /// </summary>
        /// <param name="context">The serialization context to use during de-serialization of the entity instance.</param>
        /// <param name="data">The serialized entity instance to be de-serialized.</param>
        /// <returns>A valid instance of type <typeparamref name="T"/>.</returns>
        T IStorageSerializer<T, byte[]>.DeserializeSingle(ISerializationContext context, byte[] data)
        {
            using (DirectBuffer buffer = new DirectBuffer(data))
            {
                return this.ReadSingle(context, buffer);
            }
        }

        /// <summary>
        /// De-serializes the serialized entities contained by the specified byte[].
        /// </summary>
        /// <param name="context">The serialization context to use during de-serialization of the serialized entity instances.</param>
        /// <param name="data">The serialized entity instances to be de-serialized.</param>
        /// <returns>A valid instance of <see cref="IEnumerable{T}"/>.</returns>
        IEnumerable<T> IStorageSerializer<T, byte[]>.Deserialize(ISerializationContext context, byte[] data)
        {
            using (DirectBuffer buffer = new DirectBuffer(data))
            {
                foreach (T entity in this.ReadAll(context, buffer))
                {
                    yield return entity;
                }
            }
        }

        // IStorageSerializer<T, DirectBuffer>

        /// <summary>
        /// Creates a <see cref="ISerializationContext"/> for use with a <see cref="DirectBuffer"/>-oriented serializer.
        /// </summary>
        /// <param name="contract">The contract for the security instrument that is going to be serialized by this instance.</param>
        /// <returns>A <see cref="ISerializationContext"/>.</returns>
        ISerializationContext IStorageSerializer<T, DirectBuffer>.CreateContext(Contract contract) =>
            this.CreateContextCore(contract);

        /// <summary>
        /// Gets the minimum size required for a context-creation message as header, expressed as <see cref="int"/>.
        /// </summary>
        /// <returns>A value expressed as <see cref="int"/>.</returns>
        int IStorageSerializer<T, DirectBuffer>.GetContextSize() =>
            this.GetContextSizeCore();

        /// <summary>
        /// Serializes the specified <see cref="ISerializationContext"/> into a <see cref="DirectBuffer"/>.
        /// </summary>
        /// <param name="context">The context to be serialized.</param>
        /// <returns>A valid <see cref="DirectBuffer"/> instance.</returns>
        DirectBuffer IStorageSerializer<T, DirectBuffer>.SerializeContext(ISerializationContext context) =>
            this.SerializeCore(context);

        /// <summary>
        /// De-serializes the specified <see cref="DirectBuffer"/> to a valid instance of <see cref="ISerializationContext"/>, containing the serialization context of the serialized data contained by the <see cref="DirectBuffer"/>.
        /// </summary>
        /// <param name="contract">The contract metadata applicable to the security instrument whose data will be handled by this serializer.</param>
        /// <param name="data">The <see cref="DirectBuffer"/> that contains the serialized data.</param>
        /// <returns>A valid instance of <see cref="ISerializationContext"/> for the de-serialized context data.</returns>
        ISerializationContext IStorageSerializer<T, DirectBuffer>.DeserializeContext(Contract contract, DirectBuffer data) =>
            this.ReadContext(contract, data);

        /// <summary>
        /// Serializes the specified entity instance of type <typeparamref name="T"/> into a <see cref="DirectBuffer"/>, returning a value that indicates whether the returned data was serialized during context-creation or not.
        /// </summary>
        /// <param name="context">The serialization context to use when serializing the entity instance.</param>
        /// <param name="instance">The instance to be serialized.</param>
        /// <param name="containsContext">A value that indicates whether the returned data was serialized during context-creation or not.</param>
        /// <returns>A serialized <see cref="DirectBuffer"/> instance.</returns>
        DirectBuffer IStorageSerializer<T, DirectBuffer>.Serialize(ISerializationContext context, T instance, out bool containsContext) =>
            this.SerializeCore(context, instance, out containsContext);

        /// <summary>
        /// Serializes the specified entity instances of type <typeparamref name="T"/> into a <see cref="DirectBuffer"/>, returning a value that indicates whether the returned data was serialized during context-creation or not.
        /// </summary>
        /// <param name="context">The serialization context to use when serializing the entity instances.</param>
        /// <param name="collection">The entity instances to be serialized.</param>
        /// <param name="containsContext">A value that indicates whether the returned data was serialized during context-creation or not.</param>
        /// <returns>A serialized <see cref="DirectBuffer"/> instance.</returns>
        DirectBuffer IStorageSerializer<T, DirectBuffer>.Serialize(ISerializationContext context, IEnumerable<T> collection, out bool containsContext) =>
            this.SerializeCore(context, collection, out containsContext);

        /// <summary>
        /// De-serializes the serialized entity of type <typeparamref name="T"/> from the specified <see cref="DirectBuffer"/>, using the serialization context contained by the <see cref="DirectBuffer"/>.
        /// </summary>
        /// <param name="context">The serialization context to use during de-serialization of the entity instance.</param>
        /// <param name="data">The serialized entity instance to be de-serialized.</param>
        /// <returns>A valid instance of type <typeparamref name="T"/>.</returns>
        T IStorageSerializer<T, DirectBuffer>.DeserializeSingle(ISerializationContext context, DirectBuffer data) =>
            this.ReadSingle(context, data);

        /// <summary>
        /// De-serializes the serialized entities contained by the specified <see cref="DirectBuffer"/>.
        /// </summary>
        /// <param name="context">The serialization context to use during de-serialization of the serialized entity instances.</param>
        /// <param name="data">The serialized entity instances to be de-serialized.</param>
        /// <returns>A valid instance of <see cref="IEnumerable{T}"/>.</returns>
        IEnumerable<T> IStorageSerializer<T, DirectBuffer>.Deserialize(ISerializationContext context, DirectBuffer data) =>
            this.ReadAll(context, data);

        // Privates

        private DirectBuffer SerializeCore(ISerializationContext context) // context only; no data
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // The context block is exactly one header plus the strategy's fixed context size; the
            // same sum is what CreateContextCore stores as the starting offset.
            var buffer = new DirectBuffer(this.headerWrapper.HeaderSize + this.strategy.GetContextSize());

            // The body is written first at HeaderSize, then the header is encoded at 0, because
            // the header is derived from the finished message.
            ISbeMessage contextMessage = this.strategy.SerializeContext(context, buffer, this.headerWrapper.HeaderSize);
            this.headerWrapper.Encode(contextMessage, buffer, 0);

            contextMessage.UnWrap();

            return buffer;
        }

        private DirectBuffer SerializeCore(ISerializationContext context, T entity, out bool containsContext)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // The buffer is sized exactly: optional metadata block plus one header and one body.
            // Example: header 8, body 24, metadata 8 + 16 gives 56 bytes.
            var messageSize = this.headerWrapper.HeaderSize + this.strategy.GetMessageSize(context, entity);
            var contextSize = this.GetMetaDataSize(context);

            var buffer = new DirectBuffer(contextSize + messageSize);

            int offset = 0;

            if (contextSize > 0)
            {
                offset = this.WriteSecurityMetaData(context, buffer, offset);
            }

            // Tells the caller the returned block begins with a metadata message, which ReadAll
            // recognises by template id 90.
            containsContext = contextSize > 0;

            offset = this.WriteEntity(context, entity, buffer, offset);

            // Update context offset
            context.Offset += offset;

            return buffer;
        }

        private DirectBuffer SerializeCore(ISerializationContext context, IEnumerable<T> collection, out bool containsContext)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            // The collection is materialised once so sizing and writing walk the same items; an
            // empty collection yields a buffer holding only the metadata block, or zero bytes.
            T[] entities = collection.CastToArray();
            int messageSize = 0;
            for (var i = 0; i < entities.Length; i++)
            {
                // Every entity gets its own header; sizes are summed before allocation so the
                // writes below fit exactly.
                messageSize += this.headerWrapper.HeaderSize + this.strategy.GetMessageSize(context, entities[i]);
            }

            var contextSize = this.GetMetaDataSize(context);

            var buffer = new DirectBuffer(contextSize + messageSize);

            int offset = 0;

            if (contextSize > 0)
            {
                offset = this.WriteSecurityMetaData(context, buffer, offset);
            }

            containsContext = contextSize > 0;

            // Metadata is written once per block, before all entities, so they share the tick and
            // lot size it carries.
            for (var i = 0; i < entities.Length; i++)
            {
                offset = this.WriteEntity(context, entities[i], buffer, offset);
            }

            // Update context offset
            context.Offset += offset;

            return buffer;
        }

        private int WriteEntity(ISerializationContext context, T entity, DirectBuffer buffer, int offset)
        {
            // The body goes after the header slot at this offset; the header is encoded afterwards
            // from the message.
            ISbeMessage message = this.strategy.Serialize(context, entity, buffer, this.headerWrapper.HeaderSize + offset);

            ISbeMessageHeader header = this.headerWrapper.Encode(message, buffer, offset);

            // The next entity starts right after this header and body, with no padding between
            // messages.
            var newOffset = offset + header.Size + message.Size;

            message.UnWrap();

            return newOffset;
        }

        private int GetMetaDataSize(ISerializationContext context)
        {
            if (SbeEntitySerializer<T>.RequiresMetaData(context))
            {
                // The 16 bytes are the two doubles, TickSize and LotSize, that
                // WriteSecurityMetaData stores after the header.
                return this.headerWrapper.HeaderSize + 16; // See SecurityMetaDataMessage below...
            }
            else
            {
                return 0; // No context in between messages
            }
        }

        private int WriteSecurityMetaData(ISerializationContext context, DirectBuffer buffer, int offset)
        {
            // Override stored metadata with the default context metadata
            context.TickSize = context.DefaultTickSize;
            context.LotSize = context.DefaultLotSize;

            var message = new SecurityMetaDataMessage();
            message.WrapForEncode(buffer, this.headerWrapper.HeaderSize + offset);

            // Tick and lot size are stored as doubles, so decimal values not exactly representable
            // in binary come back rounded when read.
            message.TickSize = (double)context.TickSize;
            message.LotSize = (double)context.LotSize;

            ISbeMessageHeader header = this.headerWrapper.Encode(message, buffer, offset);

            var newOffset = offset + header.Size + message.Size;

            return newOffset;
        }

        /// <summary>
        /// Metadata is written when either size is still zero (not yet set) or differs from the
        /// default, so readers always get nonzero values before the entities.
        /// </summary>
        private static bool RequiresMetaData(ISerializationContext context) => context.TickSize == decimal.Zero || context.TickSize != context.DefaultTickSize ||
            context.LotSize == decimal.Zero || context.LotSize != context.DefaultLotSize;

        private ISerializationContext ReadContext(Contract contract, DirectBuffer data)
        {
            int offset = 0;

            // A context block always starts at offset 0 with a single header followed by the
            // strategy's context body.
            ISbeMessageHeader header = this.headerWrapper.Decode(data, offset);

            return this.strategy.DeserializeContext(contract, data, (offset += header.Size));
        }

        private T ReadSingle(ISerializationContext context, DirectBuffer data)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Reading starts at the context's current offset; after the header the offset points
            // at the body, and the strategy is expected to move it past the body.
            ISbeMessageHeader header = this.headerWrapper.Decode(data, context.Offset);

            context.Offset += header.Size;

            return this.strategy.Deserialize(context, header.TemplateId, data);
        }

        private IEnumerable<T> ReadAll(ISerializationContext context, DirectBuffer data)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // The header is decoded once and then re-wrapped at each position, so one header
            // object is reused for the whole stream.
            ISbeMessageHeader header = this.headerWrapper.Decode(data, context.Offset);

            // The loop runs to the end of the underlying array; the offset must land exactly on
            // message boundaries or later headers are misread.
            while (context.Offset < data.Buffer.Length)
            {
                header.Wrap(data, context.Offset);

                context.Offset += header.Size;

                // A zero template id is skipped one byte past the header, so zero-filled space is
                // walked through rather than treated as an entity.
                if (header.TemplateId == 0)
                {
                    context.Offset += 1;
                    continue;
                }
                // Template 90 is the metadata message; it updates the context's tick and lot size
                // for the entities after it and is not yielded.
                if (header.TemplateId == 90)
                {
                    var securityMetaDataMessage = new SecurityMetaDataMessage();
                    securityMetaDataMessage.WrapForDecode(data, context.Offset, securityMetaDataMessage.BlockLength, securityMetaDataMessage.SchemaVersion);

                    context.TickSize = (decimal)securityMetaDataMessage.TickSize;
                    context.LotSize = (decimal)securityMetaDataMessage.LotSize;

                    context.Offset += securityMetaDataMessage.Size;
                    continue;
                }

                // Because this is an iterator, entities and context changes appear only as the
                // caller enumerates; the strategy must advance context.Offset or the loop does not
                // progress.
                yield return this.strategy.Deserialize(context, header.TemplateId, data);
            }
        }

        private ISerializationContext CreateContextCore(Contract contract)
        {
            if (contract == null)
            {
                throw new ArgumentNullException(nameof(contract));
            }

            ISerializationContext context = this.strategy.CreateContext(contract);

            // New contexts start after the context block, so the first entity is written and read
            // right past it.
            context.Offset = this.GetContextSizeCore();

            return context;
        }

        private int GetContextSizeCore() => this.headerWrapper.HeaderSize + this.strategy.GetContextSize();
    }
}
