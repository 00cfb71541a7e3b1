/*
 * Request data for a demo account, holding a user's id, login, names and email.
 */
using System;

namespace BRARIVIA.Core.Server;

public class CqgDemoRequest
{
    public long UserId { get; set; }
    public string UserLogin { get; set; }

    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }

    public override String ToString()
    {
        // Doubled braces give literal braces, so the result looks like a JSON object with only
        // firstName, lastName and email; UserId and UserLogin are left out.
        return $"{{\"firstName\":\"{FirstName}\",\"lastName\":\"{LastName}\",\"email\":\"{Email}\"}}";
    }
}
