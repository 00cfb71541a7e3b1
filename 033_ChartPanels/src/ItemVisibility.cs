/*
 * Pairs a visibility flag with a sequence of Notification items, both plain fields reached through
 * get/set methods with no validation or change notification.
 */
using System.Collections.Generic;

internal sealed class ItemVisibility
{
    private bool isVisible;
    private IEnumerable<Notification> children;

    public bool GetIsVisible()
    {
        return isVisible;
    }

    public void SetIsVisible(bool value)
    {
        isVisible = value;
    }

    public IEnumerable<Notification> GetChildren()
    {
        return children;
    }

    public void SetChildren(IEnumerable<Notification> value)
    {
        children = value;
    }
}
