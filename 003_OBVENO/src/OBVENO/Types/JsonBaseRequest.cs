namespace OBVENO.Types
{
    /// <summary>
    /// Base shape for JSON requests; the reply's JsonBaseResponse.id pairs it with this id.
    /// </summary>
    public class JsonBaseRequest
    {
        public int id;
    }
}
