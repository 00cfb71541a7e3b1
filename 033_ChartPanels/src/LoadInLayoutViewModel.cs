/*
 * Pairs a workspace load action with an optional layout id and a title for that choice; the
 * layout-based constructor always sets the action to LoadInLayout.
 */
using System;
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Localization;
using Utils.Common;

internal sealed class LoadInLayoutViewModel : ViewModelBase
{
	private readonly string _title;

	private readonly WorkspaceLoadAction _setting;

	private readonly string _id;

	public string Title => _title;

	public WorkspaceLoadAction SkipAction => _setting;

	public string NewLayoutId => _id;

	/// <summary>
	/// The title is GetDisplayName of the action, and the layout id stays null unless one is given.
	/// </summary>
	public LoadInLayoutViewModel(WorkspaceLoadAction action, string newLayoutId = null)
	{
		_title = ReflectionExtensions.GetDisplayName(action);
		_setting = action;
		_id = newLayoutId;
	}

	/// <summary>
	/// A null model throws ArgumentNullException; otherwise the layout's Id and Name supply the id
	/// and the title.
	/// </summary>
	public LoadInLayoutViewModel(LayoutViewModel model)
	{
		if (model == null)
		{
			throw new ArgumentNullException("model");
		}
		_title = Strings.LoadInLayout.Put(model.Name);
		_id = model.Id;
		_setting = WorkspaceLoadAction.LoadInLayout;
	}
}
