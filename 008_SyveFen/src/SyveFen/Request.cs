/*
 * Holds an integer identifier that the constructor sets.
 */
using System.Linq.Expressions;

namespace SyveFen
{
    public class Request
    {
        public int Id;

        public Request(int id)
        {
            this.Id = id;
        }
    }
}
