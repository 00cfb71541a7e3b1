using System;

/// <summary>
/// Node of the drawings and workspace problem trees; disposing it drops its subscriptions.
/// </summary>
internal interface IDrawingObjectItem : IItemsHost<IDrawingObjectItem>, IProblemTreeNode, IDisposable
{
}
