using System.Linq;
using System.Reflection;

namespace SyveFen
{
    public partial class EnumTypeConverter
    {
        /// <summary>
        /// The value's EnumDisplayName, or its name where it has none.
        /// </summary>
        public string GetDisplayName(object value)
        {
            var field = value.GetType().GetField(value.ToString() ?? "");
            return field?.GetCustomAttributes<EnumDisplayNameAttribute>().FirstOrDefault()?.DisplayName ?? value.ToString();
        }
    }
}
