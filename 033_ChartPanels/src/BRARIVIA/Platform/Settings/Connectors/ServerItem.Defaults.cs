namespace BRARIVIA.Platform.Settings.Connectors;

public partial class ServerItem
{
	private bool connectionsActive;

	public ServerItem()
	{
	}

	/// <summary>
	/// An entry the platform lists by itself (<see cref="IsDefault"/>), not one the user added.
	/// </summary>
	public ServerItem(bool isDefault)
	{
		this.isDefault = isDefault;
	}

	/// <summary>
	/// Whether the connections of this server are made when the platform starts.
	/// </summary>
	public bool ConnectionsActive
	{
		get => connectionsActive;
		set => connectionsActive = value;
	}
}
