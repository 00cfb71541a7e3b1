/// <summary>
/// A hierarchical item holding items of its own type that can be activated.
/// </summary>
internal interface IActivatableItem : IItemsHost<IActivatableItem>, IProblemTreeNode
{
	void Activate();
}
