using System.Security;

namespace BRARIVIA.Core;

/// <summary>
/// Settings that sign in with a login and a password.
/// </summary>
public interface ILoginPasswordConnectorSettings : IConnectorSettings
{
	string Login { get; set; }

	SecureString Password { get; set; }
}
