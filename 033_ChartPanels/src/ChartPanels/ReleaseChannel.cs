/*
 * Release channels an update can come from: stable, latest, beta or alpha.
 */
namespace ChartPanels;

internal enum ReleaseChannel
{
	Stable,
	Latest,
	Beta,
	Alpha
}
