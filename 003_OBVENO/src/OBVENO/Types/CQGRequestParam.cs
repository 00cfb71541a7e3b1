/*
 * Holds a first name, last name and email, each starting empty.
 */
namespace OBVENO.Types
{
    public class CQGRequestParam
    {
        public string FirstName = string.Empty;
        public string LastName = string.Empty;
        public string Email = string.Empty;
    }
}
