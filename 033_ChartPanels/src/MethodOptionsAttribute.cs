/*
 * Holds four settable options for a method (anonymous access, skipping logging, a category and a
 * name) and has no logic of its own.
 */
using System;

/// <summary>
/// AttributeUsage leaves AllowMultiple false, so each method carries at most one instance.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodOptionsAttribute : Attribute
{
    private bool _allowAnonymous;

    private bool _skipLogging;

    private string _category;

    private string _name;

    public bool AllowAnonymous
    {
        get => _allowAnonymous;
        set => _allowAnonymous = value;
    }

    public bool SkipLogging
    {
        get => _skipLogging;
        set => _skipLogging = value;
    }

    public string Category
    {
        get => _category;
        set => _category = value;
    }

    public string Name
    {
        get => _name;
        set => _name = value;
    }
}
