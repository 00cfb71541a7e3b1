/*
 * Holds one order book level as filled by the book Converter: price from array position 0, count
 * from 1 and amount from 2.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.Book
{
    internal class UpdateRaw
    {
        private decimal _price;

        private int _count;

        private decimal _amount;

        public decimal Price
        {
            get { return _price; }
            set { _price = value; }
        }

        public int Count
        {
            get { return _count; }
            set { _count = value; }
        }

        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }
    }
}
