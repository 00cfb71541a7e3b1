/*
 * Reply listing subaccounts, adding a Subaccount array read from result to the shared status
 * fields.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

public class FtxSubaccountResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
    public Subaccount[] Accounts { get; set; }
}
