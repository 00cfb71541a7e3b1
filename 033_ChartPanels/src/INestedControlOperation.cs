/// <summary>
/// Marks a tree entry whose commands act on one object nested in its group rather than on the
/// whole group.
/// </summary>
internal interface INestedControlOperation
{
}
