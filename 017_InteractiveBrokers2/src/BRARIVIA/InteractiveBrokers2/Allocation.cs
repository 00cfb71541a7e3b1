/*
 * Holds one account-and-amount pair of an allocation and renders it as a self-closing XML
 * allocation element.
 */
namespace BRARIVIA.InteractiveBrokers2
{
    public class Allocation
    {
        public Allocation(string account, double amount)
        {
            Account = account;
            Amount = amount;
        }

        public string ToXmlString()
        {
            // Amount is formatted with the current culture here, not the invariant culture used by
            // AllocationProfile's text form.
            return "<allocation account=\"" + this.Account + "\" amount=\"" + this.Amount + "\" />";
        }

        public string Account
        {
            get;
            set;
        }

        public double Amount
        {
            get;
            set;
        }
    }
}
