namespace BRARIVIA.Localization;

/// <summary>
/// Named by the docking behaviours (<c>using Loc = BRARIVIA.Localization.LocalizationProvider;</c>),
/// which call none of its members.
/// </summary>
public class LocalizationProvider
{
}
