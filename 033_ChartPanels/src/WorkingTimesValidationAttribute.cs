/*
 * Checks a property that holds working times. Any value that is not an IEnumerable of WorkingTime
 * passes, null included. An empty sequence fails with the required-field message naming the
 * display name; otherwise items are checked in order and the first failing result is returned.
 */
using OBVENO.DataFeedsCore;

using BRARIVIA.Localization;

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Utils.Common.Collections;

internal sealed class WorkingTimesValidationAttribute : ValidationAttribute
{
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        if (value is IEnumerable<WorkingTime> workingTimes)
        {
            var workingTimeArray = workingTimes.CastToArray();

            if (workingTimeArray.Length == 0)
                return new ValidationResult(string.Format(Strings.RequiredErrorMessage, validationContext.DisplayName));

            foreach (var item in workingTimeArray)
            {
                var validationResult = WorkingTimeExtensions2.ValidateWorkingTime(item);

                if (validationResult != ValidationResult.Success)
                    return validationResult;
            }

            return ValidationResult.Success;
        }

        return ValidationResult.Success;
    } // IsValid
} // WorkingTimesValidationAttribute
