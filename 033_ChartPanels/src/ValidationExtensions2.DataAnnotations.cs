/*
 * Wraps DataAnnotations validation so that a null target yields false rather than an exception.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

internal static partial class ValidationExtensions2
{
	public static bool IsValidObject(this object? value, bool validateAllProperties)
	{
		if (value == null)
		{
			return false;
		}
		List<ValidationResult> list = new List<ValidationResult>();
		// With validateAllProperties false, Validator checks only Required attributes. True is
		// returned only when validation passes and no result was recorded.
		return Validator.TryValidateObject(value, new ValidationContext(value), list, validateAllProperties) && list.Count == 0;
	}

	public static bool ValidatePropertyValue(this object? value, object? property, string memberName, out ICollection<ValidationResult> validationResults)
	{
		// Assigned before the null check so callers always receive a non-null, possibly empty,
		// collection.
		validationResults = new List<ValidationResult>();
		if (value == null)
		{
			return false;
		}
		ValidationContext validationContext = new ValidationContext(value);
		validationContext.MemberName = memberName;
		ValidationContext validationContext2 = validationContext;
		if (Validator.TryValidateProperty(property, validationContext2, validationResults))
		{
			return validationResults.Count == 0;
		}
		return false;
	}
}
