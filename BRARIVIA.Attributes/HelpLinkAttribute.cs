namespace BRARIVIA.Attributes;

using System;

/// <summary>
/// Links a connector's settings, an indicator or a notifier to its help article; the text, where
/// given, is what the link shows.
/// </summary>
public class HelpLinkAttribute : Attribute
{
    public HelpLinkAttribute(string url)
    {
        Url = url;
    }

    public HelpLinkAttribute(string url, string text)
        : this(url)
    {
        Text = text;
    }

    public string Url { get; }

    public string Text { get; }
}
