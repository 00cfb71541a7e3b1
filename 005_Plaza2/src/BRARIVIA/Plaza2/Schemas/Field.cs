/*
 * Holds one column's name and type code, and derives from that code which typed reader a Message
 * uses. The type is fixed at construction and every setter is private, so a Field never changes
 * after it is built.
 */
using System;

namespace BRARIVIA.Plaza2.Schemas
{
    public class Field
    {
        public Field(string name, string plazaType)
        {
            SetName(name);
            SetPlazaType(plazaType);
            // Checks go by prefix and stop at the first match: "d19.5" gives Decimal, "c25" String
            // and "i9" Long. Only i2, i4 and i9 are known integer codes, so "i8" falls through to
            // the exception.
            if (plazaType.StartsWith("b", StringComparison.InvariantCulture))
            {
                SetFieldType(FieldType.Byte);
            }
            else if (plazaType.StartsWith("i2", StringComparison.InvariantCulture))
            {
                SetFieldType(FieldType.Short);
            }
            else if (plazaType.StartsWith("i4", StringComparison.InvariantCulture))
            {
                SetFieldType(FieldType.Int);
            }
            else if (plazaType.StartsWith("i9", StringComparison.InvariantCulture))
            {
                SetFieldType(FieldType.Long);
            }
            else if (plazaType.StartsWith("t", StringComparison.InvariantCulture))
            {
                SetFieldType(FieldType.DateTime);
            }
            else if (plazaType.StartsWith("d", StringComparison.InvariantCulture))
            {
                SetFieldType(FieldType.Decimal);
            }
            else if (plazaType.StartsWith("c", StringComparison.InvariantCulture))
            {
                SetFieldType(FieldType.String);
            }
            else
            {
                throw new ArgumentException(string.Format(nameof(plazaType)+" '{0}' not implemented for field '{1}'", plazaType, name));
            }
        }

        public string Name { get; private set; }

        private void SetName(string value)
        {
            Name = value;
        }

        public string PlazaType { get; private set; }

        private void SetPlazaType(string value)
        {
            PlazaType = value;
        }

        public FieldType FieldType { get; private set; }

        private void SetFieldType(FieldType value)
        {
            FieldType = value;
        }

        /// <summary>
        /// Field does not override Equals or GetHashCode, so Message keys compare by reference and
        /// two Fields with the same name are different keys.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
