/*
 * Holds login, password and message strings, each starting empty, not null.
 */
namespace OBVENO.Types
{
    public class CQGResult
    {
        public string Login = string.Empty;
        public string Password = string.Empty;
        public string Message = string.Empty;
    }
}
