/// <summary>
/// Drawing-object node of the problems tree (DrawingNodeViewModel); its members come from IActivatableItem.
/// </summary>
internal interface IProblemItemViewModel
{
}
