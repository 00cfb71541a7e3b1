namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// REST reply of the balance request.
/// </summary>
public class BitgetBalancesResponse : RestResponse
{
}
