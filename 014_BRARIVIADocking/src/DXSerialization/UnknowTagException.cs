/*
 * Exception that carries the offending tag name in its message and in TagName.
 */
namespace BRARIVIA.Docking.DXSerialization;

public class UnknowTagException : Exception
{
    public UnknowTagException(string tagName) :
        base($"Unknow tag: {tagName}")
    {
        TagName = tagName;
    }
    public string TagName { get; }
}
