namespace BRARIVIA.Cqg;

/// <summary>
/// Demo credentials data model.
/// </summary>
public class DemoCredentials
{
    /// <summary>
    /// First name.
    /// </summary>
    public string FirstName { get; set; }

    /// <summary>
    /// Last name.
    /// </summary>
    public string LastName { get; set; }

    /// <summary>
    /// Email.
    /// </summary>
    public string Email { get; set; }

    /// <summary>
    /// Login.
    /// </summary>
    public string Login { get; set; }

    /// <summary>
    /// Password.
    /// </summary>
    public string Password { get; set; }

    /// <inheritdoc />
    public override string ToString() => 
        $"FirstName = {FirstName}, LastName = {LastName}, Email = {Email}, Login = {Login}, Password = {Password}";
}
