/*
 * Reply holding wallet balances: the shared status fields plus an FtxWalletInfo array under
 * result.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

public class FtxWalletResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
    public FtxWalletInfo[] Wallets { get; set; }
} // FtxWalletResponse
