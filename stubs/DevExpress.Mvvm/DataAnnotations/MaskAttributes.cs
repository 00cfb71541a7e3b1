// Stand-in for DevExpress.Mvvm.DataAnnotations mask attributes (DevExpress MVVM framework): attributes that carry an
// edit mask for a property.
using System;

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public abstract class MaskAttributeBase : Attribute
    {
        public string Mask { get; set; }

        public bool UseAsDisplayFormat { get; set; }
    }

    public class NumericMaskAttribute : MaskAttributeBase
    {
    }

    public class DateTimeMaskAttribute : MaskAttributeBase
    {
    }

    public class RegExMaskAttribute : MaskAttributeBase
    {
    }

    public class SimpleMaskAttribute : MaskAttributeBase
    {
    }

    public class RegularMaskAttribute : MaskAttributeBase
    {
    }
}
