namespace BRARIVIA.Ftx.Messages.RestMessages;

/// <summary>
/// Reply to placing a regular order; its state comes later through the orders channel.
/// </summary>
public class FtxPostOrderResponse : FtxWebResponse
{
}
