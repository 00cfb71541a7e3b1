/*
 * Holds one decoded row as a map from Field to its typed value. The internal constructor walks a
 * Scheme in order and pulls each named value out of a StreamDataMessage, using the reader that the
 * field's FieldType selects. The public constructors build an empty message for callers to fill.
 * Get converts stored values to the type requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ru.micexrts.cgate.message;

namespace BRARIVIA.Plaza2.Schemas
{
    #region Class: Message

    /// <summary>
    /// Keys compare by reference, so lookups need the very Field instances of the scheme that
    /// filled the message.
    /// </summary>
    public class Message : Dictionary<Field, object>
    {
        /// <summary>
        /// Read only when Scheme is null, as after the SchemeType constructor.
        /// </summary>
        private readonly SchemeType _schemeType;

        public Message(SchemeType schemeType)
        {
            _schemeType = schemeType;
        }

        public Message(Scheme scheme)
        {
            if (scheme == null)
            {
                throw new ArgumentNullException(nameof(scheme));
            }
            SetScheme(scheme);
        }

        internal Message(Scheme scheme, StreamDataMessage msg)
            : this(scheme)
        {
            // Chaining through this(scheme) rejects a null scheme before this loop; Dictionary.Add
            // throws ArgumentException if a scheme lists the same Field twice.
            foreach (var field in scheme)
            {
                object value;
                switch (field.FieldType)
                {
                    case FieldType.Byte:
                        value = msg[field.Name].asByte();
                        break;
                    case FieldType.Short:
                        value = msg[field.Name].asShort();
                        break;
                    case FieldType.Int:
                        value = msg[field.Name].asInt();
                        break;
                    case FieldType.Long:
                        value = msg[field.Name].asLong();
                        break;
                    case FieldType.DateTime:
                        value = msg[field.Name].asDateTime();
                        break;
                    case FieldType.Decimal:
                        value = msg[field.Name].asDecimal();
                        break;
                    case FieldType.String:
                        value = msg[field.Name].asString();
                        break;
                    default:
                        throw new ArgumentException($"Field type '{field.FieldType}' not implemented for field '{field.Name}'");
                }
                Add(field, value);
            }
        }

        public Scheme Scheme { get; private set; }

        private void SetScheme(Scheme value)
        {
            Scheme = value;
        }
        
        public SchemeType Type => Scheme == null ? _schemeType : Scheme.Type;

        public T Get<T>(Field field)
        {
            // Throws KeyNotFoundException for an absent field; a stored null converts to null for
            // reference types but throws InvalidCastException for value types.
            return (T)Convert.ChangeType(this[field], typeof(T));
        }

        public T Get<T>(Field field, T defaultValue)
        {
            object value = this[field];
            // Empty strings count as missing: with "" stored, Get<int>(f, 0) returns 0 instead of
            // failing in Convert.ChangeType, while an absent key still throws.
            if (value == null || value is string && (string)value == string.Empty)
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public override string ToString()
        {
            return Type +
                Environment.NewLine +
                string.Join(", ", from field in this select $"{field.Key.Name}:'{field.Value}'");
        }
    }

    #endregion
}
