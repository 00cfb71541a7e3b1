namespace BRARIVIA.Fix;

using System.Text;

public partial class FixParser
{
    /// <summary>
    /// Messages are cut out of the byte stream at "8=" (begin string), SOH "9=" (body length),
    /// SOH "10=" (checksum) and the SOH ending a value; the dictionaries are those of the
    /// connection type.
    /// </summary>
    public FixParser(FixConnecionType connectionType)
    {
        beginStringDelimiter = Encoding.ASCII.GetBytes("8=");
        bodyLengthDelimiter = Encoding.ASCII.GetBytes("\u00019=");
        checkSumHeaderDeliemter = Encoding.ASCII.GetBytes("\u000110=");
        checkSumValueDeliemter = Encoding.ASCII.GetBytes("\u0001");

        var dictionaries = GetDataDictinaries(connectionType);
        userDataDictionary = dictionaries.Item1;
        sessionDataDictionary = dictionaries.Item2;
    }
}
