/// <summary>
/// Panel node of the workspace tree (DockPanelItem); its members come from IActivatableItem.
/// </summary>
internal interface IWorkspaceTreeItem
{
}
