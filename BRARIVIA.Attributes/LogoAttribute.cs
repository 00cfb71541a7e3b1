namespace BRARIVIA.Attributes;

using System;

/// <summary>
/// Names the logo file of a connector, on its settings class.
/// </summary>
public class LogoAttribute : Attribute
{
    public LogoAttribute(string fileName)
    {
        FileName = fileName;
    }

    public string FileName { get; }
}
