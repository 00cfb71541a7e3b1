/*
 * Try-pattern source of designer canvas settings; a false result means no settings were provided.
 */
using BRARIVIA.Controls.Designer;

internal interface ICanvasSettingsProvider
{
	bool TryGetSettings(out DesigningCanvasSettings settings);
}
