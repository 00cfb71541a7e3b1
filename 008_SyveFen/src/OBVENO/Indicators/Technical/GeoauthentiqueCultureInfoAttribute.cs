/*
 * Declares a module-level attribute carrying one integer, allowed at most once per module and not
 * inherited.
 */
using System;

namespace OBVENO.Indicators.Technical
{
  [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
  internal sealed class GeoauthentiqueCultureInfoAttribute : Attribute
  {
    public readonly int Value;

    public GeoauthentiqueCultureInfoAttribute(int value) => this.Value = value;
  }
}
