using QuickFix;

namespace BRARIVIA.Fix
{
    public static class FieldMapExtensions
    {
        /// <summary>The text value of a tag, as FieldMap.GetString gives it (QuickFIX/n 1.14 has no GetField by number).</summary>
        public static string GetField(this FieldMap map, int tag) => map.GetString(tag);
    }
}
