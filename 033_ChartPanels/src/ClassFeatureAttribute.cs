/*
 * Marks a class with four feature flags for menu display, multiple instances, setup and user
 * visibility, all of which default to true.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
internal sealed class ClassFeatureAttribute : Attribute
{
    public bool ShowInMenu { get; set; } = true;
    public bool AllowMultiple { get; set; } = true;
    public bool RequiresSetup{ get; set; } = true;
    public bool HiddenFromUser{ get; set; } = true;    
}
