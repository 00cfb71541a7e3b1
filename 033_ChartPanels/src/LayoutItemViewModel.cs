/*
 * A workspace-editor entry for one layout that can be deleted through its command. Deletion
 * happens in two phases: Delete lowers the editor's layout count, detaches the item, marks it
 * deleted and cascades to its deletable children. The layout settings are removed from the
 * workspace only later, when Activate runs on an item already marked deleted.
 */
using System;
using System.Linq;
using System.Windows.Input;

using ChartPanels;

using DevExpress.Mvvm;

using BRARIVIA.Docking.Settings;
using BRARIVIA.Localization;

internal sealed class LayoutItemViewModel : WorkspaceItemViewModel, IDeletableItem
{
	private readonly WorkspaceEditorViewModel _editor;
	private readonly WorkspaceSettings _workspaceSettings;
	private readonly LayoutSettings _layoutSettings;
	private bool _isDeleted;
	private readonly ICommand _deleteCommand;

	public LayoutItemViewModel(WorkspaceEditorViewModel editor, WorkspaceSettings workspaceSettings, LayoutSettings layoutSettings)
		: base(editor, workspaceSettings, layoutSettings)
	{
		if (editor == null)
			throw new ArgumentNullException(nameof(editor));

		_editor = editor;
		_workspaceSettings = workspaceSettings;
		_layoutSettings = layoutSettings;
		_deleteCommand = new DelegateCommand(OnDelete);
	}

	public void Delete()
	{
		_editor.TotalLayouts--;
		_editor.DetachItem(this);
		_isDeleted = true;

		// The children are copied to an array first, so the loop does not enumerate a collection
		// that their own deletion might change.
		foreach (var item in ItemsSource.OfType<IDeletableItem>().ToArray())
			item.Delete();
	}

	public override void Activate()
	{
		base.Activate();

		// base.Activate runs first, and only after that is a deleted layout taken out of the
		// workspace settings.
		if (_isDeleted)
			_workspaceSettings.Layouts.Remove(_layoutSettings);
	}

	public override string ToString()
	{
		return Strings.LayoutColumn + EmbeddedStringLoader.Lookup(1805320655) + Name;
	}

	public ICommand DeleteCommand => _deleteCommand;

	private void OnDelete()
	{
		Delete();
	}
}
