using System;
using System.Collections.Generic;
using BRARIVIA.Docking.Settings;

/// <summary>
/// Страница, объединяющая действия дочерних страниц.
/// </summary>
internal sealed class ActionSourceViewModel : DialogPageViewModel
{
	private DialogPageViewModel[] childSource;

	/// <summary>
	/// Конструктор с параметрами.
	/// </summary>
	public ActionSourceViewModel(SkipLoadTypes loadType) : base(loadType)
	{
		// Starts empty so enumeration and action propagation work before children are assigned.
		ChildSource = Array.Empty<DialogPageViewModel>();
	}

	/// <summary>
	/// Дочерние страницы.
	/// </summary>
	public DialogPageViewModel[] ChildSource
	{
		get => childSource;
		set => childSource = value;
	}

	/// <summary>
	/// Перечислить действия дочерних страниц, включая вложенные.
	/// </summary>
	public IEnumerable<PanelConnectorBinding> EnumerateActions()
	{
		foreach (DialogPageViewModel child in ChildSource)
		{
			if (child is PanelConnectorBinding binding)
			{
				yield return binding;
			}
			else if (child is ActionSourceViewModel source)
			{
				foreach (PanelConnectorBinding nested in source.EnumerateActions())
					yield return nested;
			}
		}
	}

	/// <inheritdoc />
	protected override void OnSelectedActionChanged(LoadInLayoutViewModel action)
	{
		// The selected action is pushed to every direct child, and to nested sources only through
		// their own override.
		foreach (DialogPageViewModel child in ChildSource)
			child.SelectedAction = action;
	}
}
