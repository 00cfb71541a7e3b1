namespace BRARIVIA.Core;

/// <summary>
/// An action that settings offer beside their values; <see cref="Do"/> tells whether it succeeded.
/// </summary>
public interface IConnectorSettingsAction
{
	string Title { get; }

	bool Do(out string error);
}
