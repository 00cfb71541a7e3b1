/*
 * Declares three extra FIX field types for tags 990, 991 and 992, each passing its tag to the
 * QuickFIX base field so that messages can carry an integer, a string or a decimal under that tag.
 */
using QuickFix.Fields;

namespace BRARIVIA.Fix
{
    public partial class TPlusLimitField : IntField
    {
        public new const int Id = 992;

        public TPlusLimitField() : base(Id) { }
    }

    public partial class LongDateTimeField : StringField
    {
        public new const int Id = 990;

        public LongDateTimeField() : base(Id) { }
    }

    public partial class OpenInterestField : DecimalField
    {
        public new const int Id = 991;

        public OpenInterestField() : base(Id) { }
    }
}
