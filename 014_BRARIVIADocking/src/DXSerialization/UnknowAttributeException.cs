/*
 * Exception that carries the offending attribute name, both in its message and in AttributeName
 * for callers that catch it.
 */
namespace BRARIVIA.Docking.DXSerialization;

public class UnknowAttributeException : Exception
{
    public UnknowAttributeException(string attributeName) :
        base($"Unknow attribute: {attributeName}")
    {
        AttributeName = attributeName;
    }
    public string AttributeName { get; }
}
