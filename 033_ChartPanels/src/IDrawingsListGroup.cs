/// <summary>
/// Marks the group node that lists a chart's drawing objects in the drawings tree.
/// </summary>
internal interface IDrawingsListGroup
{
}
