/*
 * Decimal helpers for order values. The directional methods switch on Buy or Sell and throw
 * ArgumentOutOfRangeException for any other value, with a message fetched through
 * EmbeddedResourceReader. The remaining methods combine three operands in a fixed order. Decimal
 * division by zero throws DivideByZeroException.
 */
using System;

using OBVENO.DataFeedsCore;

internal static class OrderMath
{
  /// <summary>
  /// Buy gives value·f/(f+1) and Sell gives value·f/(f−1): value 100 with f 4 yields 80 and about
  /// 133.33. Sell with f 1 divides by zero.
  /// </summary>
  public static decimal ScaleByDirection(
    OrderDirections direction,
    decimal value,
    decimal factor)
  {
    decimal result;
    switch (direction)
    {
      case OrderDirections.Buy:
        result = value * (factor / (factor + 1m));
        break;
      case OrderDirections.Sell:
        result = value * (factor / (factor - 1m));
        break;
      default:
        throw new ArgumentOutOfRangeException(EmbeddedResourceReader.GetString(535941834));
    }

    return result;
  }

  /// <summary>
  /// Buy scales by 1.0006 and Sell by 0.9994; margin minus both fees is added to basis for Buy and
  /// subtracted for Sell. Value 100, basis 10, margin 1 and zero fees give a Buy of 100.06 / 11.
  /// </summary>
  public static decimal ScaleByDirectionWithFees(
    OrderDirections direction,
    decimal value,
    decimal basis,
    decimal margin,
    decimal fee,
    decimal extraFee)
  {
    decimal result;
    switch (direction)
    {
      case OrderDirections.Buy:
        result = new decimal(
          10006,
          0,
          0,
          false,
          4
        ) *
               value /
               (basis + (margin - fee - extraFee));
        break;
      case OrderDirections.Sell:
        result = new decimal(
          9994,
          0,
          0,
          false,
          4
        ) *
               value /
               (basis - (margin - fee - extraFee));
        break;
      default:
        throw new ArgumentOutOfRangeException(EmbeddedResourceReader.GetString(535941825));
    }

    return result;
  }

  /// <summary>
  /// Buy gives value·(1 − 1/f) and Sell value·(1 + 1/f): value 100 with f 4 yields 75 and 125.
  /// </summary>
  public static decimal ComputeSideRatio(
    OrderDirections direction,
    decimal value,
    decimal factor)
  {
    decimal result;
    switch (direction)
    {
      case OrderDirections.Buy:
        result = value * (1m - 1m / factor);
        break;
      case OrderDirections.Sell:
        result = value * (1m + 1m / factor);
        break;
      default:
        throw new
          ArgumentOutOfRangeException(EmbeddedResourceReader.GetString(535941844));
    }

    return result;
  }

  /// <summary>
  /// Dividing before multiplying means the quotient's rounding carries into the result.
  /// </summary>
  public static decimal DivideThenMultiply(decimal first, decimal second, decimal third)
  {
    decimal dividend = first;
    decimal divisor = second;
    decimal multiplier = third;
    decimal quotient = dividend / divisor;
    decimal factor = multiplier;
    decimal result = quotient * factor;
    return result;
  }

  /// <summary>
  /// The same steps as DivideThenMultiply, giving (first / second) · third.
  /// </summary>
  public static decimal DivideThenMultiplyOffset(
    decimal first,
    decimal second,
    decimal third)
  {
    decimal dividend = first;
    decimal divisor = second;
    decimal multiplier = third;
    decimal quotient = dividend / divisor;
    decimal factor = multiplier;
    decimal result = quotient * factor;
    return result;
  }

  public static decimal MultiplyThenMultiply(decimal first, decimal second, decimal third)
  {
    decimal left = first;
    decimal right = second;
    decimal multiplier = third;
    decimal product = left * right;
    decimal factor = multiplier;
    decimal result = product * factor;
    return result;
  }

  /// <summary>
  /// The same product as MultiplyThenMultiply.
  /// </summary>
  public static decimal MultiplyThenScale(decimal first, decimal second, decimal third)
  {
    decimal left = first;
    decimal right = second;
    decimal multiplier = third;
    decimal product = left * right;
    decimal factor = multiplier;
    decimal result = product * factor;
    return result;
  }

  public static decimal AddThenAdd(decimal first, decimal second, decimal third)
  {
    decimal left = first;
    decimal right = second;
    decimal addend = third;
    decimal sum = left + right;
    decimal extra = addend;
    decimal result = sum + extra;
    return result;
  }

  /// <summary>
  /// A zero in either second or third makes the divisor zero.
  /// </summary>
  public static decimal DivideByProduct(
    decimal first,
    decimal second,
    decimal third)
  {
    decimal dividend = first;
    decimal left = second;
    decimal right = third;
    decimal result = dividend / (left * right);
    return result;
  }

  /// <summary>
  /// Multiplying first keeps full precision until the single division.
  /// </summary>
  public static decimal MultiplyThenDivide(decimal first, decimal second, decimal third)
  {
    decimal left = first;
    decimal right = second;
    decimal divisor = third;
    decimal product = left * right;
    decimal denominator = divisor;
    decimal result = product / denominator;
    return result;
  }
}
