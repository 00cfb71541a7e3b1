/// <summary>
/// One login the connector checks before starting the engine: the plant's connection name, its login and the
/// connect point it is checked against. IsStarted marks the one whose check is running.
/// </summary>
internal sealed class SessionParams
{
	public string ConnectionName { get; set; }

	public string Login { get; set; }

	public string Password { get; set; }

	public string ConnectPoint { get; set; }

	public bool IsStarted { get; set; }
}
