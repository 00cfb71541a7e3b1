/*
 * Choices for a saved workspace item on load: remove it, load it outside a layout, into a chosen
 * or the active layout, or skip it.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace ChartPanels;

internal enum WorkspaceLoadAction
{
	/// <summary>
	/// None is the default value and is shown as a prompt to select an action.
	/// </summary>
	[Display(Name = nameof(Strings.SelectAction), ResourceType = typeof(Strings))]
	None,
	[Display(Name = nameof(Strings.RemoveFromWorkspace), ResourceType = typeof(Strings))]
	Delete,
	[Display(Name = nameof(Strings.LoadOutsideLayout), ResourceType = typeof(Strings))]
	LoadAsWithoutLayout,
	[Display(Name = nameof(Strings.LoadInLayout), ResourceType = typeof(Strings))]
	LoadInLayout,
	[Display(Name = nameof(Strings.LoadInActiveLayout), ResourceType = typeof(Strings))]
	LoadInActiveLayout,
	[Display(Name = nameof(Strings.SkipLoading), ResourceType = typeof(Strings))]
	SkipLoading
}
