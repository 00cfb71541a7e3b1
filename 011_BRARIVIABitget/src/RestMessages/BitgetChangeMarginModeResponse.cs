namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// REST reply to a margin-mode change; its code tells whether it was made.
/// </summary>
public class BitgetChangeMarginModeResponse : RestResponse
{
}
