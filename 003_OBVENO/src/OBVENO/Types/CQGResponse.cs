/*
 * Carries a CQGResult as the Result payload of a JsonBaseResponse; the property only stores and
 * returns it.
 */
namespace OBVENO.Types
{
    public class CQGResponse : JsonBaseResponse
    {
        private CQGResult result;

        public CQGResult Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }
    }
}
