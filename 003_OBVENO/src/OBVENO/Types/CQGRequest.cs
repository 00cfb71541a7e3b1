/*
 * Carries a CQGRequestParam as the Params payload of a JsonBaseRequest; the property only stores
 * and returns it.
 */
using OBVENO.DataFeedsCore;

namespace OBVENO.Types
{
    public class CQGRequest : JsonBaseRequest
    {
        private CQGRequestParam requestParams;

        public CQGRequestParam Params
        {
            get
            {
                return requestParams;
            }
            set
            {
                requestParams = value;
            }
        }
    }
}
