namespace OBVENO.Types
{
    /// <summary>
    /// The rest of the partial class: the empty constructor that the object initializers of the
    /// DOM managers use beside the reader constructor.
    /// </summary>
    public partial class OBVENOMarketDepthEventArgs
    {
        public OBVENOMarketDepthEventArgs()
        {
        }
    }
}
