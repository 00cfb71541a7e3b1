/*
 * Flags, one bit each, so problems combine: MayBeLongLoad | EmptyLayoutString is 5.
 */
using System;

namespace BRARIVIA.Docking.Providers
{
	[Flags]
	public enum WorkspaceProblems
	{
		None = 0,
		MayBeLongLoad = 1,
		HasSkipLoadPanels = 2,
		EmptyLayoutString = 4,
		MissedLayouts = 8
	}
}
