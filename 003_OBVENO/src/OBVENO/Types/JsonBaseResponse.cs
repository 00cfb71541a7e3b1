/*
 * Fields common to JSON replies: a request id and an error code.
 */
namespace OBVENO.Types
{
    public class JsonBaseResponse
    {
        public int id;
        public int error;
    }
}
