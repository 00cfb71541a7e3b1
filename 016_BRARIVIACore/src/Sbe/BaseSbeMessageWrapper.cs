/*
 * Base for SBE header wrappers that also keeps reusable message objects, looked up with GetOrAdd.
 * GetMessage keeps one default-constructed instance per message type. GetEncodedMessage keeps one
 * instance per type and header size, built by the caller's factory. Repeated calls hand back the
 * same object, so callers share its state. Derived classes supply header size, encoding and
 * decoding.
 */
using System;
using System.Collections.Generic;

using Utils.Common.Collections;

namespace BRARIVIA.Core.Sbe
{
	public abstract class BaseSbeMessageWrapper : ISbeMessageHeaderWrapper
	{
		#region Private fields

		private readonly Dictionary<Type, ISbeMessage> _messageTypeMap = new();
		private readonly Dictionary<Type, Dictionary<int, ISbeMessage>> _encodedMessageTypeMap = new();

		#endregion

		#region ctors

		protected BaseSbeMessageWrapper()
		{
		}

		#endregion

		#region ISbeMessageHeaderWrapper implementation

		public abstract int HeaderSize { get; }

		public abstract ISbeMessageHeader Encode(ISbeMessage msg, DirectBuffer directBuffer, int offset);

		public abstract ISbeMessageHeader Encode(ISbeMessage msg, int offset);

		public abstract ISbeMessageHeader Decode(DirectBuffer directBuffer, int offset);

		#endregion

		#region Public methods

		public T GetMessage<T>() where T : ISbeMessage, new()
		{
			return (T)_messageTypeMap.GetOrAdd(typeof(T), static type => new T());
		}

		public T GetEncodedMessage<T>(int headerSize, Func<int, T> create) where T : ISbeMessage, new()
		{
			// The create factory receives headerSize; a cached entry for the same type and size is
			// returned without calling it.
			return (T)_encodedMessageTypeMap.GetOrAdd(typeof(T)).GetOrAdd(headerSize, _ => create(headerSize));
		}

		#endregion
	}
}
