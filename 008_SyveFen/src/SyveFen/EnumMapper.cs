/*
 * Pairs an enum value, held as object, with its description text; both are set once in the
 * constructor and have private setters, so readers only get what was passed in.
 */
namespace SyveFen
{
    public class EnumMapper
    {
        private object @enum;
        private string description;

        public EnumMapper(object enumValue, string enumDescription)
        {
            Enum = enumValue;
            Description = enumDescription;
        }

        /// <summary>
        /// Typed as object so one mapper serves any enum type; callers cast the value back to their
        /// enum.
        /// </summary>
        public object Enum
        {
            get { return @enum; }
            private set
            {
                @enum = value;
            }
        }

        public string Description
        {
            get { return description; }
            private set
            {
                description = value;
            }
        }
    }
}
