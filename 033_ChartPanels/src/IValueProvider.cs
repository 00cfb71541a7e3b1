/// <summary>
/// Produces a reference-type value; covariant in T.
/// </summary>
public interface IValueProvider<out T>
	where T : class
{
	T GetValue();
}
