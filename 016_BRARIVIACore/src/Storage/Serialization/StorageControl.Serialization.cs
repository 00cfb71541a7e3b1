using System;
using System.Collections.Generic;
using BRARIVIA.Core;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.Messages;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Storage.Serialization.Strategies;
using Utils.Common.Collections;

namespace BRARIVIA.Core.Storage.Serialization
{
    /// <summary>
    /// Provides functionality for creating serializers instances.
    /// </summary>
    public class SbeEntitySerializerFactory : IByteSerializerFactory, IDirectBufferSerializerFactory
    {
        /// <summary>
        /// The (common) message header wrapper, functioning as an evaluator of the relevant message sizes for other SBE messages, as well as abstracting away minor-protocol differences in this regard.
        /// </summary>
        private readonly ISbeMessageHeaderWrapper headerWrapper;

        /// <summary>
        /// A dictionary containing the required serializer strategies per type.
        /// </summary>
        private readonly Dictionary<Type, object> serializerStrategies = new Dictionary<Type, object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SbeEntitySerializerFactory"/>.
        /// </summary>
        /// <param name="headerWrapper">
        /// The (common) message header wrapper, functioning as an evaluator of the relevant message sizes for other SBE messages, as well as abstracting away minor-protocol differences in this regard.
        /// </param>
        public SbeEntitySerializerFactory(ISbeMessageHeaderWrapper headerWrapper)
        {
            if (headerWrapper == null)
            {
                throw new ArgumentNullException(nameof(headerWrapper));
            }
            this.headerWrapper = headerWrapper;

            // Each entity type maps to one strategy; Dictionary.Add throws on a duplicate key, so
            // a type can be registered only once here.
            this.serializerStrategies.Add(typeof(Trade), new TradeSerializerStrategy());
            this.serializerStrategies.Add(typeof(BigTrade), new BigTradeSerializerStrategy());
            this.serializerStrategies.Add(typeof(VolumeCandle), new SbeVolumeCandleStrategy());
            this.serializerStrategies.Add(typeof(Candle), new CandleSerializerStrategy());
            this.serializerStrategies.Add(typeof(MarketDepth), new MarketDepthSerializerStrategy());
            // IEntity is keyed separately as a general entry; lookups match the exact Type key, so
            // an entity type without its own entry does not fall back to this one.
            this.serializerStrategies.Add(typeof(IEntity), new EntitySerializerStrategy());
        }

        /// <summary>
        /// Gets the dictionary containing the per-type-serializers.
        /// </summary>
        public IDictionary<Type, object> SerializerStrategies => this.serializerStrategies;

        public IByteSerializer<T> CreateSerializer<T>() where T : IEntity => CreateSerializer<T>(this.headerWrapper, typeof(T));

        public IByteSerializer<T> CreateSerializer<T>(Type type) where T : IEntity => CreateSerializer<T>(this.headerWrapper, type);

        public IDirectBufferSerializer<T> CreateSerializer<T>(ISbeMessageHeaderWrapper headerWrapper) where T : IEntity => CreateSerializer<T>(headerWrapper, typeof(T));

        IDirectBufferSerializer<T> IDirectBufferSerializerFactory.CreateSerializer<T>(ISbeMessageHeaderWrapper headerWrapper, Type type) => CreateSerializer<T>(headerWrapper, type);

        /// <summary>
        /// Gets an <see cref="SbeEntitySerializer{T}"/> for the specified type.
        /// </summary>
        /// <typeparam name="T">The entity type to be handled by the required serializer.</typeparam>
        /// <param name="headerWrapper">
        /// The (common) message header wrapper, functioning as an evaluator of the relevant message sizes for other SBE messages, as well as abstracting away minor-protocol differences in this regard.
        /// </param>
        /// <param name="type">The type whose registered serializer strategy is used.</param>
        /// <returns>An instance of a <see cref="SbeEntitySerializer{T}"/>.</returns>
        private SbeEntitySerializer<T> CreateSerializer<T>(ISbeMessageHeaderWrapper headerWrapper, Type type) where T : IEntity
        {
            if (headerWrapper == null)
            {
                throw new ArgumentNullException(nameof(headerWrapper));
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            // A type that is registered but whose strategy does not implement
            // ISbeSerializerStrategy<T> for the requested T is rejected the same way as an
            // unregistered type.
            if (!(this.serializerStrategies.TryGetValue(type) is ISbeSerializerStrategy<T> strategy))
            {
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            // Each call builds a new serializer that shares the stored strategy instance, so
            // strategies should not hold per-call state.
            return new SbeEntitySerializer<T>(headerWrapper, strategy);
        }
    }
}
