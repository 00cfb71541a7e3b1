namespace BRARIVIA.Core;

/// <summary>
/// The choices an editor offers for a settings value, as (title, value) pairs.
/// </summary>
public abstract class ItemsSource
{
	public abstract IEnumerable<Tuple<string, object>> GetValues();
}
