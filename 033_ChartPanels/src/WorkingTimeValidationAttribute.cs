/*
 * Validates WorkingTime values through ValidateWorkingTime and accepts any other value, including
 * null, as valid. A validation context is always required, because the flag it reads is always
 * true.
 */
using System.ComponentModel.DataAnnotations;

internal sealed class WorkingTimeValidationAttribute : ValidationAttribute
{
    private readonly bool showGroupNames = true;

    public override bool RequiresValidationContext => showGroupNames;

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        if (value is OBVENO.DataFeedsCore.WorkingTime time)
        {
            return WorkingTimeExtensions2.ValidateWorkingTime(time);
        }

        return ValidationResult.Success;
    }
}
