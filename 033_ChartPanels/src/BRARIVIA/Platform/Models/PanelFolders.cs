/*
 * Folder categories for panel types: DOM, tape, chart and positions.
 */
namespace BRARIVIA.Platform.Models;

public enum PanelFolders
{
	SmartDOM,
	SmartTape,
	Chart,
	Positions
}
