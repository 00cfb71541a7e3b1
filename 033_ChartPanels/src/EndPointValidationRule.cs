/*
 * WPF validation rule that accepts a value only when it is a string that ToEndPoint parses without
 * throwing. Null input and a FormatException both give the localized invalid-format message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Utils.Common.Network;
using BRARIVIA.Localization;

/// <summary>
/// Вализадия сета ip\port.
/// </summary>
public sealed class EndPointValidationRule : ValidationRule
{
    /// <inheritdoc />
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        if (value is null)
        {
            return new ValidationResult(false, Strings.EndPointInvalidFormat);
        }

        try
        {
            ((string)value).ToEndPoint();
            return ValidationResult.ValidResult;
        }
        catch (FormatException)
        {
            return new ValidationResult(false, Strings.EndPointInvalidFormat);
        }
        catch (Exception ex)
        {
            // Any other exception, including the failed string cast of a non-string value, reports
            // its own message.
            return new ValidationResult(false, ex.Message);
        }
    }
}
