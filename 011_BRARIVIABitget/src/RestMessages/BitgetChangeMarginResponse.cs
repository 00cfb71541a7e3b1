namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// REST reply to a leverage change; its code tells whether it was made.
/// </summary>
public class BitgetChangeMarginResponse : RestResponse
{
}
