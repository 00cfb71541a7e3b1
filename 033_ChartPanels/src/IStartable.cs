/// <summary>
/// A panel that starts showing its instrument's data once the connection has settled.
/// </summary>
public interface IStartable
{
	void Start();
}
